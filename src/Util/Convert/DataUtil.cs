/*
 * Splits a list into consecutive chunks of at most size items by grouping on index / size, keeping
 * order. 250 items with size 100 give chunks of 100, 100 and 50. An empty list gives an empty
 * result, and a non-empty list with size 0 throws DivideByZeroException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalbeDex.UploadMeterData.Util.Convert {
    public class DataUtil {
        public static List<List<T>> SplitList<T>(List<T> list, int size) {
            return list
                        .Select((item, index) => new { item, index })
                        .GroupBy(x => x.index / size)
                        .Select(g => g.Select(x => x.item).ToList())
                        .ToList();
        }
    }
}
