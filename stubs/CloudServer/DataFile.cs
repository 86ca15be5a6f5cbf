// Stand-in for the vendor's sign-in service and data service, used for local runs and tests.
// Reads the JSON data file: accounts, units, and each user's periods and unit choices.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace CloudServer;

class User
{
    public string Username, Password;
    public int UserId, PersonId, ExpiresIn;
    public JsonArray Periods, UserUnits;
}

class DataFile
{
    public JsonArray Units;
    public List<User> Users = new();

    public static DataFile Load(string path)
    {
        var root = JsonNode.Parse(File.ReadAllText(path)).AsObject();
        int defaultExpiresIn = (int?)root["expiresIn"] ?? 7199;
        var data = new DataFile { Units = root["units"]?.AsArray() ?? new JsonArray() };
        foreach (var u in root["users"]?.AsArray() ?? new JsonArray())
        {
            var user = new User
            {
                Username = (string)u["username"] ?? throw new InvalidDataException("a user has no username"),
                Password = (string)u["password"] ?? "",
                UserId = (int)u["userId"],
                PersonId = (int?)u["personId"] ?? 0,
                ExpiresIn = (int?)u["expiresIn"] ?? defaultExpiresIn,
                Periods = u["periods"]?.AsArray() ?? new JsonArray(),
                UserUnits = u["userUnits"]?.AsArray() ?? new JsonArray(),
            };
            foreach (var p in user.Periods)
                if (p?["concept"]?["conceptId"] == null || p["unit"]?["conceptId"] == null
                    || p["startTime"] == null || p["endTime"] == null)
                    throw new InvalidDataException($"user {user.UserId}: each period needs concept.conceptId, unit.conceptId, startTime and endTime");
            data.Users.Add(user);
        }
        return data;
    }
}
