// Stand-in for the equipment service, a device host that these machines lack. It polls EquipmentMasterWrite:
// a request with Status 'SP' whose SettingParameterValue is the address of a device named on the command line
// gets Status 'SD' and that device's value for its SettingParameterType (PLCC code, PLCTS sensor count, PLCV
// version); any other request gets 'F'. The answers to a check's requests come together.
// Usage: mono Equipment.exe "<connection string>" <address>=<code>,<sensors>,<version> ...
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;

static class Equipment
{
    static string Pending = "";

    static void Main(string[] args)
    {
        Dictionary<string, string> replies = new Dictionary<string, string>();
        for (int i = 1; i < args.Length; i++)
        {
            string[] device = args[i].Split('=');
            string[] values = device[1].Split(',');
            replies[device[0] + "|PLCC"] = values[0];
            replies[device[0] + "|PLCTS"] = values[1];
            replies[device[0] + "|PLCV"] = values[2];
        }
        Console.WriteLine("Equipment stand-in answering for " + (args.Length - 1) + " device(s)");
        while (true)
        {
            try { Answer(args[0], replies); }
            catch (SqlException ex) { Console.WriteLine(ex.Message); }
            Thread.Sleep(500);
        }
    }

    static void Answer(string connectionString, Dictionary<string, string> replies)
    {
        using (SqlConnection conn = new SqlConnection(connectionString))
        {
            conn.Open();
            List<object[]> requests = new List<object[]>();
            using (SqlDataReader reader = new SqlCommand("SELECT EquipmentMasterWriteId, SettingParameterValue, SettingParameterType FROM EquipmentMasterWrite WHERE Status = 'SP'", conn).ExecuteReader())
            {
                while (reader.Read()) requests.Add(new object[] { reader[0], reader[1] + "|" + reader[2] });
            }
            // The page writes a check's requests one by one: they are answered together, once none came since the last poll
            string ids = string.Join(",", requests.ConvertAll(r => r[0]));
            if (ids == "" || ids != Pending) { Pending = ids; return; }
            SqlTransaction tran = conn.BeginTransaction();
            foreach (object[] request in requests)
            {
                string reply;
                bool known = replies.TryGetValue((string)request[1], out reply);
                SqlCommand cmd = new SqlCommand(known
                    ? "UPDATE EquipmentMasterWrite SET Status = 'SD', SettingParameterValue = @Value WHERE EquipmentMasterWriteId = @Id"
                    : "UPDATE EquipmentMasterWrite SET Status = 'F' WHERE EquipmentMasterWriteId = @Id", conn, tran);
                cmd.Parameters.AddWithValue("@Id", request[0]);
                if (known) cmd.Parameters.AddWithValue("@Value", reply);
                cmd.ExecuteNonQuery();
            }
            tran.Commit();
        }
    }
}
