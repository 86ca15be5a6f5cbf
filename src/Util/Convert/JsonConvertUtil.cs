/*
 * Thin wrappers over Json.NET: ToJsonString indents the output unless format is false, and ToModel
 * deserializes a JSON string into T.
 */
using Newtonsoft.Json;

namespace ZalbeDex.UploadMeterData.Util.Convert {
    public class JsonConvertUtil {
        public static string ToJsonString<T>(T model, bool format = true) {
            return JsonConvert.SerializeObject(model, format ? Formatting.Indented : Formatting.None);
        }

        public static T ToModel<T>(string jsonString) {
            return JsonConvert.DeserializeObject<T>(jsonString);
        }
    }
}
