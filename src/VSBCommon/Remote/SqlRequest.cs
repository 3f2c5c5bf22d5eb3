/*
 * Builds a text report on one series and never throws. Without a connection string, it says so and
 * stops. Otherwise it opens a MySQL connection, runs the query that RequestQueries builds for the
 * environment and name, and lists each row's id and test_status. Any exception is turned into a
 * report line.
 */
using System;
using System.Text;
using MySql.Data.MySqlClient;
using DORRATEC.NetworkService;

namespace VSBCommon.Remote {
  /// <summary>
  /// Reads the product database of the asset pipeline directly, to explain why a series did not
  /// pass. The connection string comes from ASSET_PIPELINE_DB.
  /// </summary>
  public static class SqlRequest {
    public static string DebugSeriesStatus(ENVIRONMENT env, string seriesName) {
      string connectionString = Environment.GetEnvironmentVariable("ASSET_PIPELINE_DB");
      if (String.IsNullOrEmpty(connectionString)) {
        return "Series " + seriesName + " did not pass, and no asset pipeline database is set (ASSET_PIPELINE_DB) to tell why.";
      }
      try {
        using (var db = new MySqlConnection(connectionString)) {
          db.Open();
          var command = new MySqlCommand(RequestQueries.CheckSeriesByName(env, seriesName), db);
          var report = new StringBuilder("Series " + seriesName + " in " + env + ":");
          using (var reader = command.ExecuteReader()) {
            // With no rows, the report is just its heading line, such as "Series X in env:".
            while (reader.Read()) {
              report.Append("\n  id " + reader["id"] + ", test_status " + reader["test_status"]);
            }
          }
          // Returning inside the using block still closes the connection.
          return report.ToString();
        }
      }
      catch (Exception exception) {
        return "Series " + seriesName + " did not pass; the database could not be read: " + exception.Message;
      }
    }
  }
}
