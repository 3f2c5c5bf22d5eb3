/*
 * Builds the text of outgoing requests. Most methods assemble JSON bodies for a search, project
 * and account service by concatenating literal fragments with caller values, passing most free
 * text through Utils.FixIncompatibleChars. Search builders that take no location read whatever the
 * shared static Location holds at call time and serialize it with JsonConvert into a "location"
 * member. Paged builders take a page index and a page size, and send their product as the offset.
 * The remaining methods build SQL statements against a schema chosen by GetDatabase from an
 * ENVIRONMENT value, with every quoted value passed through EscapeSql.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Globalization;
using VSBCommon.Remote;
using VSBCommon.Remote.Types;
using UnityEngine;

namespace DORRATEC.NetworkService
{
    /// <summary>
    /// Every member is static, so no instance state is involved and any code can call the builders
    /// without a component instance; the shared state is the static Location,
    /// jsonSerializerSettings and MastersCopyToProjectQuery fields.
    /// </summary>
    public class RequestQueries : MonoBehaviour
    {

        ///   ENUMERATORS AND CONSTS   ///
        public static readonly string CONTENT_TYPE_FORM_URLENCODED = "application/x-www-form-urlencoded";
        public static readonly string CONTENT_TYPE_JSON = "application/json";
        public static readonly string HEADER_CONTENT_TYPE = "Content-Type";
        public static readonly string HEADER_APP_ID = "X-ATS-APP-ID";
        public static readonly string HEADER_TOKEN = "X-ATS-TOKEN";
        public static readonly string HEADER_ORIGIN = "ORIGIN";
        public static readonly string HEADER_METHOD = "method";
        public static readonly string METHOD_GET = "GET";
        public static readonly string METHOD_OPTIONS = "OPTIONS";
        public static readonly string METHOD_PATCH = "PATCH";
        public static readonly string METHOD_POST = "POST";
        public static readonly int IMAGE_ICON_SIZE = 256;

        public const string NewDrawingQuery = "{ \"__PLACEHOLDER__\":\"__PLACEHOLDER__\" }";



        ///   REQUEST FORMATTERS   ///

        public static string AuthConfigURLRequestBody(string url)
        {
            // The url is placed between the quotes exactly as given, without FixIncompatibleChars,
            // so the caller's text appears in the body verbatim.
            return "{\r\n                                \"url\": \"" + url + "\"\r\n                            }";
        }


        // Used to append the location to searches, so only the data for that location will be returned
        public static LocationData Location;

        // Used to append to the old filters format to get the newer, better filters format:

        private static string filterPrefix = "{\"filters\": ";

        /// <summary>
        /// Closes the object that filterPrefix opens. It starts with a comma so that it can follow
        /// the serialized filters value directly, and it reads Location when it is called rather
        /// than when the class loads.
        /// </summary>
        private static string filterSuffix()
        {
            // JsonConvert.SerializeObject turns a null Location into the JSON literal null, so an
            // unset location is sent as "location":null rather than being omitted.
            return ",\r\n" +
            "            \"location\":" + JsonConvert.SerializeObject(Location) + "\r\n" +
            "            }\r\n            ";
        }

        /// <summary>
        /// FormatSearchFilters uses these settings. NullValueHandling.Ignore leaves unset filter
        /// members out of the body, and the Error handler marks each error as handled so that the
        /// rest of the object still serializes. The field is public and mutable, so a caller that
        /// replaces or edits it changes every later FormatSearchFilters result.
        /// </summary>
        public static JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings() {
            Error = HandleDeserializationError,
            // Ignores nulls in the query:
            NullValueHandling = NullValueHandling.Ignore
        };


        /// <summary>
        /// The name condition is a like against an empty string, which the server receives as
        /// "like": "". The offset is a page index rather than a row count: limit 20 and offset 3
        /// send "offset":60. Results are ordered by createdDate descending.
        /// </summary>
        public static string AllProjects(int limit, int offset)
        {
            return
            "{\r\n" +
            "\t\t\t\t\"filters\":{\r\n" +
            "                  \"and\":[\r\n" +
            "\t\t\t\t\t{\r\n" +
            "\t\t\t\t\t\t    \"name\":{ \r\n" +
            "\t\t\t\t\t\t       \"like\": \"" + "" + "\"\r\n" +
            "\t\t\t\t\t\t    }\r\n" +
            "\t\t\t\t\t     }\r\n" +
            "                    ]\r\n" +
            "\t\t\t\t},\r\n" +
            "                \"options\":{\r\n" +
            "                      \"limit\":" + limit + ",\r\n" +
            "                      \"offset\":" + offset * limit + ",\r\n" +
            "                      \"orderBy\":{\r\n" +
            "                                \"createdDate\":-1\r\n" +
            "                      }\r\n" +
            "                }\r\n" +
            "            }";
        }
        /// <summary>
        /// Same body as AllProjects except that the like value is the cleaned name. Paging follows
        /// the same rule: limit 10 and page 0 send offset 0, and page 2 sends offset 20.
        /// </summary>
        public static string SearchProjectsByName(int limit, int offset, string name)
        {
            return
            "{\r\n" +
            "\t\t\t\t\"filters\":{\r\n" +
            "                  \"and\":[\r\n" +
            "\t\t\t\t\t{\r\n" +
            "\t\t\t\t\t\t    \"name\":{ \r\n" +
            "\t\t\t\t\t\t       \"like\": \"" + Utils.FixIncompatibleChars(name) + "\"\r\n" +
            "\t\t\t\t\t\t    }\r\n" +
            "\t\t\t\t\t     }\r\n" +
            "                    ]\r\n" +
            "\t\t\t\t},\r\n" +
            "                \"options\":{\r\n" +
            "                      \"limit\":" + limit + ",\r\n" +
            "                      \"offset\":" + offset * limit + ",\r\n" +
            "                      \"orderBy\":{\r\n" +
            "                                \"createdDate\":-1\r\n" +
            "                      }\r\n" +
            "                }\r\n" +
            "            }";
        }

        /// <summary>
        /// No filters member is sent, only paging and the createdDate descending order. For
        /// example, limit 50 and page 1 produce "limit":50 and "offset":50.
        /// </summary>
        public static string AllSpecs(int limit, int offset)
        {
            return
            "{\r\n" +
            "                \"options\":{\r\n" +
            "                      \"limit\":" + limit + ",\r\n" +
            "                      \"offset\":" + offset * limit + ",\r\n" +
            "                      \"orderBy\":{\r\n" +
            "                                \"createdDate\":-1\r\n" +
            "                      }\r\n" +
            "                }\r\n" +
            "            }";
        }

        public static string AllSpecsByProjectId(string projectId, int limit, int offset)
        {
            // projectId is spliced in unquoted and without parsing, so "42" becomes "eq": 42. Any
            // other text lands in the JSON as a raw token. SearchSpecsByProjectAndName guards its
            // project id with long.TryParse instead.
            return
            "{\r\n" +
            "\t\t\t\t\"filters\":{\r\n" +
            "                  \"and\":[\r\n" +
            "\t\t\t\t\t{\r\n" +
            "\t\t\t\t\t\t\"projectId\":{\r\n" +
            "\t\t\t\t\t\t   \"eq\": " + projectId + "\r\n" +
            "                        }\r\n" +
            "                    }\r\n" +
            "\t\t\t\t  ]\r\n" +
            "\t\t\t\t},\r\n" +
             "                \"options\":{\r\n" +
            "                      \"limit\":" + limit + ",\r\n" +
            "                      \"offset\":" + offset * limit + ",\r\n" +
            "                      \"orderBy\":{\r\n" +
            "                                \"createdDate\":-1\r\n" +
            "                      }\r\n" +
            "                }\r\n" +
            "            }";
        }

        /// <summary>
        /// Builds an "or" that matches specs whose name is like the search text or whose id equals
        /// it. The id branch only carries a number when the text parses as a long; otherwise it
        /// compares against an empty string.
        /// </summary>
        public static string SearchSpecsByName(int limit, int offset, string name)
        {
            // parsedVal is needed only as the out target of long.TryParse; the original text, not
            // the parsed number, is what goes into the query.
            long parsedVal;
            // For example, "1234" yields "like": "1234" and "eq": 1234, while "door" yields
            // "like": "door" and "eq": "", so a non-numeric search can only match through the name
            // branch.
            return
            "{\r\n" +
            "\t\t\t\t\"filters\":{\r\n" +
            "                  \"and\":[\r\n" +
            "\t\t\t\t    {\r\n" +
            "                    \"or\":[ \r\n" +
            "\t\t\t\t\t     {\r\n" +
            "\t\t\t\t\t\t    \"name\":{ \r\n" +
            "\t\t\t\t\t\t       \"like\": \"" + Utils.FixIncompatibleChars(name) + "\"\r\n" +
            "\t\t\t\t\t\t    }\r\n" +
            "\t\t\t\t\t     },\r\n" +
            "\t\t\t\t\t     {\r\n" +
            "\t\t\t\t\t\t    \"id\":{ \r\n" +
             "\t\t\t\t\t\t       \"eq\": " + (long.TryParse(name, out parsedVal) ? name : "\"\"") + "\r\n" +
            "\t\t\t\t\t\t    }\r\n" +
            "\t\t\t\t\t     }\r\n" +
            "\t\t\t\t      ]\r\n" +
            "                    }\r\n" +
            "                  ]\r\n" +
            "\t\t\t\t},\r\n" +
             "                \"options\":{\r\n" +
            "                      \"limit\":" + limit + ",\r\n" +
            "                      \"offset\":" + offset * limit + ",\r\n" +
            "                      \"orderBy\":{\r\n" +
            "                                \"createdDate\":-1\r\n" +
            "                      }\r\n" +
            "                }\r\n" +
            "            }";
        }



        /// <summary>
        /// Combines a projectId equality condition with the same name-or-id "or" used by
        /// SearchSpecsByName, inside one "and" array, and applies the usual page-times-limit
        /// offset.
        /// </summary>
        public static string SearchSpecsByProjectAndName(string projectId, int limit, int offset, string name)
        {
            // Writes the raw project id to the Unity console on every call.
            Debug.Log(projectId);
            // Both ids are checked with long.TryParse, and each falls back to an empty JSON string
            // when it is not a whole number. A project id of "abc" therefore becomes "eq": ""
            // instead of an unquoted token.
            long parsedProjectId,parsedSpecId;
            return
            "{\r\n" +
            "\t\t\t\t\"filters\":{\r\n" +
            "                  \"and\":[\r\n" +
            "\t\t\t\t\t{\r\n" +
            "\t\t\t\t\t\t\"projectId\":{\r\n" +
            "\t\t\t\t\t\t   \"eq\": " + (long.TryParse(projectId, out parsedProjectId) ? projectId : "\"\"") + "\r\n" +
            "                        }\r\n" +
            "                    },\r\n" +
            "\t\t\t\t    {\r\n" +
            "                    \"or\":[ \r\n" +
            "\t\t\t\t\t     {\r\n" +
            "\t\t\t\t\t\t    \"name\":{ \r\n" +
            "\t\t\t\t\t\t       \"like\": \"" + Utils.FixIncompatibleChars(name) + "\"\r\n" +
            "\t\t\t\t\t\t    }\r\n" +
            "\t\t\t\t\t     },\r\n" +
            "\t\t\t\t\t     {\r\n" +
            "\t\t\t\t\t\t    \"id\":{ \r\n" +
             "\t\t\t\t\t\t       \"eq\": " + (long.TryParse(name, out parsedSpecId) ? name : "\"\"") + "\r\n" +
            "\t\t\t\t\t\t    }\r\n" +
            "\t\t\t\t\t     }\r\n" +
            "\t\t\t\t      ]\r\n" +
            "                    }\r\n" +
            "                  ]\r\n" +
            "\t\t\t\t},\r\n" +
             "                \"options\":{\r\n" +
            "                      \"limit\":" + limit + ",\r\n" +
            "                      \"offset\":" + offset * limit + ",\r\n" +
            "                      \"orderBy\":{\r\n" +
            "                                \"createdDate\":-1\r\n" +
            "                      }\r\n" +
            "                }\r\n" +
            "            }";
        }

        /// <summary>
        /// Convenience overload that uses the shared static Location for the location member.
        /// </summary>
        public static string ProductSearchBySeriesID(string seriesID)
        {
            return ProductSearchBySeriesID(seriesID, Location);
        }

        /// <summary>
        /// The series id passes through FixIncompatibleChars but goes in unquoted, so a numeric id
        /// such as "57" becomes "eq": 57. The given location, not the static one, is serialized
        /// into the body.
        /// </summary>
        public static string ProductSearchBySeriesID(string seriesID, LocationData location)
        {
            return
            "{ \r\n" +
			"\t\t\t   \"filters\":{ \r\n" +
			"\t\t\t\t  \"and\":[ \r\n" +
			"\t\t\t\t\t { \r\n" +
			"\t\t\t\t\t\t\"series\":{\r\n" +
            "                            \"eq\": " + Utils.FixIncompatibleChars(seriesID) + "\r\n" +
            "                        }\r\n" +
			"\t\t\t\t\t }\r\n" +
			"\t\t\t\t  ]\r\n" +
			"\t\t\t   },\r\n" +
            "            \"location\":" + JsonConvert.SerializeObject(location) + "\r\n" +
			"\t\t\t}";
        }

   

        /// <summary>
        /// Exact, quoted match on productNumber inside a single-element "or". The location is taken
        /// from the static Location field.
        /// </summary>
        public static string ProductSearchByProductNumber(string productNumber)
        {
            return
            "{ \r\n" +
            "\t\t\t   \"filters\":{ \r\n" +
            "\t\t\t\t  \"or\":[ \r\n" +
            "\t\t\t\t\t { \r\n" +
            "\t\t\t\t\t\t\"productNumber\":{\r\n" +
            "                            \"eq\": \"" + Utils.FixIncompatibleChars(productNumber) + "\"\r\n" +
            "                        }\r\n" +
            "\t\t\t\t\t }\r\n" +
            "\t\t\t\t  ]\r\n" +
            "\t\t\t   },\r\n" +
            "            \"location\":" + JsonConvert.SerializeObject(Location) + "\r\n" +
            "\t\t\t}";
        }

        /// <summary>
        /// Same body as the one-argument overload, except that the location comes from the
        /// parameter, so callers can query a location other than the shared one.
        /// </summary>
        public static string ProductSearchByProductNumber(string productNumber, LocationData location)
        {
            return
            "{ \r\n" +
            "\t\t\t   \"filters\":{ \r\n" +
            "\t\t\t\t  \"or\":[ \r\n" +
            "\t\t\t\t\t { \r\n" +
            "\t\t\t\t\t\t\"productNumber\":{\r\n" +
            "                            \"eq\": \"" + Utils.FixIncompatibleChars(productNumber) + "\"\r\n" +
            "                        }\r\n" +
            "\t\t\t\t\t }\r\n" +
            "\t\t\t\t  ]\r\n" +
            "\t\t\t   },\r\n" +
            "            \"location\":" + JsonConvert.SerializeObject(location) + "\r\n" +
            "\t\t\t}";
        }

        /// <summary>
        /// Matches the same cleaned text exactly against productNumber, name or description. Unlike
        /// the other search builders, this body carries no location member.
        /// </summary>
        public static string SeriesSearchBySeriesName(string seriesName)
        {
            return
            "{ \r\n" +
            "\t\t\t   \"filters\":{ \r\n" +
            "\t\t\t\t  \"or\":[ \r\n" +
            "\t\t\t\t\t { \r\n" +
            "\t\t\t\t\t\t\"productNumber\":{ \r\n" +
            "\t\t\t\t\t\t   \"eq\":\"" + Utils.FixIncompatibleChars(seriesName) + "\"\r\n" +
			"\t\t\t\t\t\t}\r\n" +
			"\t\t\t\t\t },\r\n" +
			"\t\t\t\t\t { \r\n" +
			"\t\t\t\t\t\t\"name\":{ \r\n" +
            "\t\t\t\t\t\t   \"eq\":\"" + Utils.FixIncompatibleChars(seriesName) + "\"\r\n" +
            "\t\t\t\t\t\t}\r\n" +
            "\t\t\t\t\t },\r\n" +
			"\t\t\t\t\t{\r\n" +
			"\t\t\t\t\t\t\"description\":{ \r\n" +
            "\t\t\t\t\t\t   \"eq\":\"" + Utils.FixIncompatibleChars(seriesName) + "\"\r\n" +
            "\t\t\t\t\t\t}\r\n" +
            "\t\t\t\t\t }\r\n" +
            "\t\t\t\t  ]\r\n" +
			"\t\t\t   }\r\n" +
			"\t\t\t}";
        }

        /// <summary>
        /// Builds an "and" array from the category filters, followed by a final category condition.
        /// Each filter contributes at most one element, and the element ends with a comma so that
        /// the next one can follow. The category condition is written last and is the only element
        /// without a trailing comma.
        /// </summary>
        public static string SeriesSearchByCategoryIDs(string categoryID, List<CategoryFilterResult> filters)
        {
            // The vsbMediaType condition is a like against this keyword, so any media type whose
            // text contains it matches.
            string windowsKeyword = "windows";

            string formattedSeriesNumberSearch = "\r\n            {\r\n" +
                 "            \"filters\": {\r\n                    \"and\": [\r\n                    ";

            // filters must not be null, because Count is read before any element.
            for (int i = 0; i < filters.Count; i++)
            {
                // "vsbData" and "brand" are treated as markers rather than attribute names.
                // "vsbData" adds the vsbMediaType condition, and "brand" adds nothing at all.
                if (filters[i].value == "vsbData")
                {
                    formattedSeriesNumberSearch += "{\r\n                    \"vsbMediaType\" : \r\n                        {\r\n                            \"like\":\"" + windowsKeyword +
                                                            "\" \r\n                        }\r\n                    }," ;
                }
                else if (filters[i].value == "brand")
                {
                }
                else
                {
                    // A filter with exactly one value becomes a single equality on
                    // attributes.<name>.values.value. Any other count, including zero, takes the
                    // grouped branch below.
                    if (filters[i].values.Length == 1)
                    {
                        decimal output;
                        string val = "";
                        // A value written as a plain number goes out as it is, unquoted, as a JSON
                        // number; the rest go out as quoted strings, so "12.5" is sent as 12.5 and
                        // "007" or "abc" as "007" or "abc".
                        if (decimal.TryParse(filters[i].values[0].value, NumberStyles.Float, CultureInfo.InvariantCulture, out output) && output.ToString(CultureInfo.InvariantCulture) == filters[i].values[0].value) {
                            val = filters[i].values[0].value;
                        }
                        else {
                            val = "\"" + filters[i].values[0].value + "\"";
                        }

                        formattedSeriesNumberSearch += "{\r\n                    \"attributes." + filters[i].value + ".values.value\" : \r\n                        {\r\n                            \"eq\":"+val+
                                                            "\r\n                        }\r\n                    }," ;
                    }
                    else  // grouped-selection attributes
                    {
                        // The grouped case opens an "or" so that a series matches when any one of
                        // the chosen values equals the attribute.
                        formattedSeriesNumberSearch += "{\"or\":[";

                        for (int j = 0; j < filters[i].values.Length; j++)
                        {
                            decimal output;
                            string val = "";
                            // Same numeric test as the single-value case: "-4" round-trips and
                            // goes out unquoted, while "1e3" parses to 1000, whose text differs,
                            // so it is sent quoted.
                            if (decimal.TryParse(filters[i].values[j].value, NumberStyles.Float, CultureInfo.InvariantCulture, out output) && output.ToString(CultureInfo.InvariantCulture) == filters[i].values[j].value) {
                                val = filters[i].values[j].value;
                            }
                            else {
                                val = "\"" + filters[i].values[j].value + "\"";
                            }
                            formattedSeriesNumberSearch += "{\r\n                               \"attributes." + filters[i].value + ".values.value\" : \r\n                              {\r\n                                    \"eq\":"+val+" " +
                                                                    "\r\n                              }\r\n                            },";
                        }
                        // Trim strips commas from both ends of the whole accumulated string. Only
                        // the comma after the last "or" item is removed, because the string starts
                        // with a line break. With zero values the text ends in "[", nothing is
                        // trimmed, and an empty "or" array is produced.
                        formattedSeriesNumberSearch = formattedSeriesNumberSearch.Trim(',');
                        formattedSeriesNumberSearch += "]},";
                    }
                }






            }
            // Example: one filter "width" with the single value "36" and categoryID "12" give
            // "and": [ {"attributes.width.values.value": {"eq":36}}, {"category": {"eq": 12}} ].
            // The category id is spliced in unquoted.
            formattedSeriesNumberSearch += "{\"category\": {\"eq\": "+categoryID+"}}\r\n" +
                                                "                    ]\r\n            },\r\n" +
                                                "            \"location\":" + JsonConvert.SerializeObject(Location) + "\r\n            }\r\n            ";


            return formattedSeriesNumberSearch;
        }

        /// <summary>
        /// Opens an "and" array, optionally adds the vsbMediaType condition, and always adds one
        /// "or" that matches productNumber, name or description with like against the cleaned text.
        /// </summary>
        public static string SeriesSearchByName(string seriesNumber, bool includeVsbDataOnly)
        {
            string windowsKeyword = "windows";

            string formattedSeriesNumberSearch = "\r\n            {\r\n" +
                 "            \"filters\": {\r\n                    \"and\": [\r\n                    ";
            // The vsbMediaType element ends in a comma, so it is only valid because the "or"
            // element below is always appended after it.
            if (includeVsbDataOnly)
            {
                formattedSeriesNumberSearch += "{\r\n                    \"vsbMediaType\" : \r\n                        {\r\n                            \"like\":\"" + windowsKeyword +
                                                            "\" \r\n                        }\r\n                    },";
            }
            // This fragment closes both the "or" object and the "and" array before the location
            // member, so no trailing-comma trim is needed here.
            formattedSeriesNumberSearch +=   "{ \r\n" +
            "\t\t\t\t  \"or\":[ \r\n" +
            "\t\t\t\t\t { \r\n" +
			"\t\t\t\t\t\t\"productNumber\":{ \r\n" +
			"\t\t\t\t\t\t   \"like\":\"" + Utils.FixIncompatibleChars(seriesNumber) + "\"\r\n" +
			"\t\t\t\t\t\t}\r\n" +
			"\t\t\t\t\t },\r\n" +
			"\t\t\t\t\t { \r\n" +
			"\t\t\t\t\t\t\"name\":{ \r\n" +
			"\t\t\t\t\t\t   \"like\":\"" + Utils.FixIncompatibleChars(seriesNumber) + "\"\r\n" +
			"\t\t\t\t\t\t}\r\n" +
			"\t\t\t\t\t },\r\n" +
			"\t\t\t\t\t{\r\n" +
			"\t\t\t\t\t\t\"description\":{ \r\n" +
            "\t\t\t\t\t\t   \"like\":\"" + Utils.FixIncompatibleChars(seriesNumber) + "\"\r\n" +
			"\t\t\t\t\t\t}\r\n" +
			"\t\t\t\t\t }\r\n" +
			"\t\t\t\t  ]\r\n" +
			"\t\t\t   }\r\n             ]\r\n            },\r\n" +
			"            \"location\":" + JsonConvert.SerializeObject(Location) + "\r\n            }\r\n            ";


            return formattedSeriesNumberSearch;
        }

        /// <summary>
        /// Matches productNumber or description with like, but not name, which is one difference
        /// from the series searches. Both branches end with the static Location.
        /// </summary>
        public static string ProductSearchByNumber(string productNumber, bool includeVsbDataOnly)
        {
            string windowsKeyword = "windows";

            string formattedSeriesNumberSearch;
            // Without the flag, filters is the "or" object itself. With it, the same "or" is
            // nested inside an "and" next to the vsbMediaType condition, so the two shapes differ
            // in depth.
            if (!includeVsbDataOnly)
            {
                formattedSeriesNumberSearch = "\r\n            {\r\n" +
            "            \"filters\": ";
                formattedSeriesNumberSearch += "{ \r\n" +
            "\t\t\t\t  \"or\":[ \r\n" +
            "\t\t\t\t\t { \r\n" +
            "\t\t\t\t\t\t\"productNumber\":{ \r\n" +
            "\t\t\t\t\t\t   \"like\":\"" + Utils.FixIncompatibleChars(productNumber) + "\"\r\n" +
            "\t\t\t\t\t\t}\r\n" +
            "\t\t\t\t\t },\r\n" +
            "\t\t\t\t\t {\r\n" +
            "\t\t\t\t\t\t\"description\":{ \r\n" +
            "\t\t\t\t\t\t   \"like\":\"" + Utils.FixIncompatibleChars(productNumber) + "\"\r\n" +
            "\t\t\t\t\t\t}\r\n" +
            "\t\t\t\t\t }\r\n" +
            "\t\t\t\t  ]},\r\n" +
            "            \"location\":" + JsonConvert.SerializeObject(Location) + "\r\n            }\r\n            ";
            }
            else
            {
                // The "and" here has exactly two elements: the vsbMediaType like "windows"
                // condition and the productNumber/description "or".
                formattedSeriesNumberSearch = "\r\n            {\r\n" +
            "            \"filters\": ";
                formattedSeriesNumberSearch += "{ \r\n                \"and\": [\r\n                    {\r\n                    \"vsbMediaType\" : \r\n                        {\r\n                            \"like\":\"" + windowsKeyword +
                                                            "\" \r\n                        }\r\n                    },\r\n                 {\r\n" +
            "\t\t\t\t  \"or\":[ \r\n" +
            "\t\t\t\t\t { \r\n" +
            "\t\t\t\t\t\t\"productNumber\":{ \r\n" +
            "\t\t\t\t\t\t   \"like\":\"" + Utils.FixIncompatibleChars(productNumber) + "\"\r\n" +
            "\t\t\t\t\t\t}\r\n" +
            "\t\t\t\t\t },\r\n" +
            "\t\t\t\t\t {\r\n" +
            "\t\t\t\t\t\t\"description\":{ \r\n" +
            "\t\t\t\t\t\t   \"like\":\"" + Utils.FixIncompatibleChars(productNumber) + "\"\r\n" +
            "\t\t\t\t\t\t}\r\n" +
            "\t\t\t\t\t }\r\n" +
            "\t\t\t\t  ]\r\n                }\r\n                ]\r\n            },\r\n" +
            "            \"location\":" + JsonConvert.SerializeObject(Location) + "\r\n            }\r\n            ";
            }

            return formattedSeriesNumberSearch;
        }

        /// <summary>
        /// Builds exactly the same text as SeriesSearchByName for the same arguments: an optional
        /// vsbMediaType condition plus a like match on productNumber, name or description.
        /// </summary>
        public static string SeriesSearchByNumber(string seriesName, bool includeVsbDataOnly)
        {
            string windowsKeyword = "windows";

            string formattedSeriesNumberSearch = "\r\n            {\r\n" +
                 "            \"filters\": {\r\n                    \"and\": [\r\n                    ";
            if (includeVsbDataOnly)
            {
                formattedSeriesNumberSearch += "{\r\n                    \"vsbMediaType\" : \r\n                        {\r\n                            \"like\":\"" + windowsKeyword +
                                                            "\" \r\n                        }\r\n                    },";
            }
            formattedSeriesNumberSearch +=   "{ \r\n" +
            "\t\t\t\t  \"or\":[ \r\n" +
            "\t\t\t\t\t { \r\n" +
			"\t\t\t\t\t\t\"productNumber\":{ \r\n" +
			"\t\t\t\t\t\t   \"like\":\"" + Utils.FixIncompatibleChars(seriesName) + "\"\r\n" +
			"\t\t\t\t\t\t}\r\n" +
			"\t\t\t\t\t },\r\n" +
			"\t\t\t\t\t { \r\n" +
			"\t\t\t\t\t\t\"name\":{ \r\n" +
			"\t\t\t\t\t\t   \"like\":\"" + Utils.FixIncompatibleChars(seriesName) + "\"\r\n" +
			"\t\t\t\t\t\t}\r\n" +
			"\t\t\t\t\t },\r\n" +
			"\t\t\t\t\t{\r\n" +
			"\t\t\t\t\t\t\"description\":{ \r\n" +
            "\t\t\t\t\t\t   \"like\":\"" + Utils.FixIncompatibleChars(seriesName) + "\"\r\n" +
			"\t\t\t\t\t\t}\r\n" +
			"\t\t\t\t\t }\r\n" +
			"\t\t\t\t  ]\r\n" +
			"\t\t\t   }\r\n             ]\r\n            },\r\n" +
			"            \"location\":" + JsonConvert.SerializeObject(Location) + "\r\n            }\r\n            ";


            return formattedSeriesNumberSearch;
        }

        /// <summary>
        /// adaFilters is spliced in verbatim as the filters value, so the caller has to supply
        /// complete JSON for it; nothing is escaped or validated here.
        /// </summary>
        public static string ProductSearchByADAFilters(string adaFilters)
        {
            return "\r\n            {\r\n" +
                   "             \"filters\": " + adaFilters + "\r\n" +
                   "            ,\r\n" +
                   "            \"location\":" + JsonConvert.SerializeObject(Location) + "\r\n" +
                   "            }\r\n            ";
        }

        /// <summary>
        /// The result has the form {"filters": &lt;serialized SearchFilters&gt;, "location":
        /// &lt;serialized Location&gt;}, with null members of the filters left out by
        /// jsonSerializerSettings.
        /// </summary>
        public static string FormatSearchFilters(SearchFilters filters)
        {
            return filterPrefix + JsonConvert.SerializeObject(filters, jsonSerializerSettings) + filterSuffix();
        }


        /// <summary>
        /// Merges two filter sources into one "and" array: first every element of
        /// validateFilters.and as text, then the category filters, using the same rules as
        /// SeriesSearchByCategoryIDs. No category condition is added.
        /// </summary>
        public static string CombineValidateFiltersWithCategoryFilters(SearchFilters validateFilters, List<CategoryFilterResult> categoryFilters)
        {
            string windowsKeyword = "windows";

            string formattedSeriesNumberSearch = "\r\n            {\r\n" +
                 "            \"filters\": {\r\n                    \"and\": [\r\n                    ";

            // validateFilters and its and array must be non-null. Each element's ToString text is
            // inserted unchanged, followed by a comma.
            for (int i = 0; i < validateFilters.and.Length; i++)
            {
                formattedSeriesNumberSearch += validateFilters.and[i].ToString() + ",";
            }
            // Same per-filter handling as SeriesSearchByCategoryIDs: "vsbData" adds the media-type
            // like, "brand" adds nothing, a single value adds an equality, and several values add
            // an "or" of equalities.
            for (int i = 0; i < categoryFilters.Count; i++)
            {
                if (categoryFilters[i].value == "vsbData")
                {
                    formattedSeriesNumberSearch += "{\r\n                    \"vsbMediaType\" : \r\n                        {\r\n                            \"like\":\"" + windowsKeyword +
                                                            "\" \r\n                        }\r\n                    },";
                }
                else if (categoryFilters[i].value == "brand")
                {
                }
                else
                {
                    if (categoryFilters[i].values.Length == 1)
                    {
                        decimal output;
                        string val = "";
                        // Values that round-trip through decimal invariantly are sent as JSON
                        // numbers. Others, such as "007" or "abc", are quoted.
                        if (decimal.TryParse(categoryFilters[i].values[0].value, NumberStyles.Float, CultureInfo.InvariantCulture, out output) && output.ToString(CultureInfo.InvariantCulture) == categoryFilters[i].values[0].value) {
                            val = categoryFilters[i].values[0].value;
                        }
                        else {
                            val = "\"" + categoryFilters[i].values[0].value + "\"";
                        }

                        formattedSeriesNumberSearch += "{\r\n                    \"attributes." + categoryFilters[i].value + ".values.value\" : \r\n                        {\r\n                            \"eq\":"+val+
                                                            "\r\n                        }\r\n                    }," ;
                    }
                    else  // grouped-selection attributes
                    {
                        formattedSeriesNumberSearch += "{\"or\":[";

                        for (int j = 0; j < categoryFilters[i].values.Length; j++)
                        {
                            decimal output;
                            string val = "";
                            if (decimal.TryParse(categoryFilters[i].values[j].value, NumberStyles.Float, CultureInfo.InvariantCulture, out output) && output.ToString(CultureInfo.InvariantCulture) == categoryFilters[i].values[j].value) {
                                val = categoryFilters[i].values[j].value;
                            }
                            else {
                                val = "\"" + categoryFilters[i].values[j].value + "\"";
                            }
                            formattedSeriesNumberSearch += "{\r\n                               \"attributes." + categoryFilters[i].value + ".values.value\" : \r\n                              {\r\n                                    \"eq\":"+val+" " +
                                                                    "\r\n                              }\r\n                            },";
                        }
                        // Drops the comma after the last grouped item before the "or" array is
                        // closed. The string starts with a line break, so only trailing commas are
                        // affected.
                        formattedSeriesNumberSearch = formattedSeriesNumberSearch.Trim(',');
                        formattedSeriesNumberSearch += "]},";
                    }
                }






            }
            // Because no final element is written without a comma, this Trim removes the comma
            // left by whichever loop wrote last. When both inputs are empty, the "and" array ends
            // up empty.
            formattedSeriesNumberSearch = formattedSeriesNumberSearch.Trim(',');
            formattedSeriesNumberSearch += "\r\n                    ]\r\n            },\r\n" +
                                                "            \"location\":" + JsonConvert.SerializeObject(Location) + "\r\n            }\r\n            ";


            return formattedSeriesNumberSearch;

        }


        /// <summary>
        /// Builds {"attributes":{ &lt;key&gt;: &lt;serialized attribute&gt;, ... }, "location":
        /// ...}, keyed by each attribute's key field. Two attributes with the same key produce the
        /// same property name twice in the object.
        /// </summary>
        public static string FormatMatchProductAttributes(SeriesAttributeData[] attributes)
        {
            string queryString = "{\"attributes\":{";
            for (int i = 0; i < attributes.Length; i++)
            {
                string key = attributes[i].key;

                // The key goes between quotes unescaped, and the value is the whole
                // SeriesAttributeData serialized by JsonConvert with default settings, so its null
                // members are kept.
                queryString += "\"" + key + "\":" + JsonConvert.SerializeObject(attributes[i]);
                // A comma is written only between entries, so an empty array yields
                // "attributes":{} and no trimming is needed.
                if (i < attributes.Length - 1) queryString += ",";
            }
            
            queryString += "},\r\n" +
                                                "            \"location\":" + JsonConvert.SerializeObject(Location) + "\r\n            }\r\n            ";
            // Logs the full body to the Unity console on every call.
            Debug.Log(queryString);
            return queryString;
        }

        // You'll see weird stuff with the value.value pair in the strings. This is because we're searching with queries using the LIKE keyword, 
        // and the value is a json_object, but we only need to search on the json_object's text property. 
        //This works, but it doesnt produce a 100 percent accurate result, because it mimics regex a little going off of this forum:
        // https://help.sap.com/viewer/3cd5137b517250999515867356acfc9c/2.0.05/en-US/0754bf806fb04bdc9ee399db7bb58d69.html

        // and "value.value" fails when using the LIKE in the search.
        public static string valuesValueToValue(string original)
        {
            // Null and empty input both return null, so callers get null rather than an empty
            // string back.
            if (original == null || original == "")
            {
                return null;
            }
            string result;
            // Every occurrence is replaced, so "attributes.width.values.value" becomes
            // "attributes.width.value". Text without the phrase is returned unchanged.
            if (original.Contains("values.value"))
            {
                result = original.Replace("values.value", "value");
            }
            else
            {
                result = original;
            }

            return result;
        }

        // Newtonsoft has a problem parsing custom parsers, so errors are marked as handled
        private static void HandleDeserializationError(System.Object sender, ErrorEventArgs errorArgs)
        {
            var currentError = errorArgs.ErrorContext.Error.Message;
            // Marking the error as handled lets Json.NET skip the failing member and carry on
            // instead of throwing. The message is read but not passed on anywhere.
            errorArgs.ErrorContext.Handled = true;
        }



        // We can pass this to step 2 dropdowns to pre-pick their values. 
        // This is used right after signup, when the project creation panel appears. We arrive there by making the call to project info.
        public static string ProjectInfo(ProjectInfo project)
        {

            // The building type element is written only when its value is non-empty: id unquoted,
            // value quoted. Otherwise buildingTypes is sent as an empty array.
            string buildingTypeStr = !string.IsNullOrEmpty(project.buildingTypeValue) ? "{\"id\":" + project.buildingTypeId + ",\"value\":\"" + project.buildingTypeValue + "\"}" : "";

            string requestQuery = "{\r\n" +
            "               \"bidDate\":\"" + project.bidDate + "\",\r\n" +
            "               \"name\":\"" + Utils.FixIncompatibleChars(project.name) + "\",\r\n" +
            "               \"area\":" + project.area + ",\r\n" +
            "               \"collaborators\":[";
            // A comma is written before every collaborator except the first, so the array never
            // ends with a comma. An empty collaborators array yields "collaborators":[].
            for (int i = 0; i < project.collaborators.Length; i++)
            {
                if (i != 0)
                {
                    requestQuery += ",";
                }

                requestQuery += "{\r\n" + //need dummy data to pass for the emails... 
                "               \"email\":\"" + Utils.FixIncompatibleChars(project.collaborators[i].email) + "\",\r\n" +
                "               \"specPermission\":\"" + project.collaborators[i].specPermission + "\"}";

            }
            // Unlike MastersInfo, this body always sends one building class and full country,
            // province and city objects, with ids unquoted and values quoted. The lead source
            // lists are always empty arrays.
            requestQuery += "]," +
            "               \"building\":{\r\n" +
            "                  \"buildingClasses\":[\r\n" +
            "                     {\r\n" +
            "                        \"id\":" + project.buildingClassId + ",\r\n" +
            "                        \"value\":\"" + project.buildingClassValue + "\",\r\n" +
            "                        \"buildingTypes\":[" + buildingTypeStr + "]\r\n" +
            "                     }\r\n" +
            "                  ]\r\n" +
            "               },\r\n" +
            "               \"address\":\"" + Utils.FixIncompatibleChars(project.address) + "\",\r\n" +
            "               \"location\":{\r\n" +
            "                  \"country\":{\r\n" +
            "                     \"id\":" + project.countryId + ",\r\n" +
            "                     \"value\":\"" + project.countryValue + "\"\r\n" +
            "                  },\r\n" +
            "                  \"province\":{\r\n" +
            "                     \"id\":" + project.provinceId + ",\r\n" +
            "                     \"value\":\"" + project.provinceValue + "\"\r\n" +
            "                  },\r\n" +
            "                  \"city\":{\r\n" +
            "                     \"id\":" + project.cityId + ",\r\n" +
            "                     \"value\":\"" + project.cityValue + "\"\r\n" +
            "                  }\r\n" +
            "               },\r\n" + //need dummy data to pass for the attached lead sources... 
            "               \"leadSourceList\":[],\r\n" +
            "               \"leadSource\":[]\r\n" +
            "            }";


            return requestQuery;
        }


        // requires : {"bidDate": "2031-09-09","name": "FFFF","area": 55,"collaborators": [],
        // "building": {"buildingClasses": [{"value": "Office", "id": 30, "buildingTypes": []}]}, "location": {"country": {"id": 1, "value": "Canada"}, "province": {"value": "", "id": null}, #  "city": {}}}

        public static string MastersInfo(ProjectInfo masters)
        {
            // Same building type rule as ProjectInfo, but the text is used only if a building
            // class is written below.
            string buildingTypeStr = !string.IsNullOrEmpty(masters.buildingTypeValue) ? "{\"id\":" + masters.buildingTypeId + ",\"value\":\"" + masters.buildingTypeValue + "\"}" : "";

            string requestQuery = "{";

            requestQuery += "\"name\":\"" + Utils.FixIncompatibleChars(masters.name) + "\",";


            requestQuery += "\"collaborators\":[";
            for (int i = 0; i < masters.collaborators.Length; i++)
            {
                if (i != 0)
                {
                    requestQuery += ",";
                }

                requestQuery += "{\r\n" + //need dummy data to pass for the emails... 
                "               \"email\":\"" + Utils.FixIncompatibleChars(masters.collaborators[i].email) + "\",\r\n" +
                "               \"specPermission\":\"" + masters.collaborators[i].specPermission + "\"}";

            }
            requestQuery += "]," +
            "                \"building\":{\r\n" +
            "                  \"buildingClasses\":[";
            // The building class object is written only when its value is non-empty; otherwise
            // buildingClasses is sent as an empty array and the building type is dropped with it.
            if (!string.IsNullOrEmpty(masters.buildingClassValue))
            {
                requestQuery += "\r\n" +
                    "                     {\r\n" +
                    "                        \"id\":" + masters.buildingClassId + ",\r\n" +
                    "                        \"value\":\"" + masters.buildingClassValue + "\",\r\n" +
                    "                        \"buildingTypes\":[" + buildingTypeStr + "]\r\n" +
                    "                     }";
            }
            requestQuery += "]\r\n" +
                "               },";
            requestQuery += "\r\n" +
            "               \"location\":{\r\n" +
            "                  \"country\":{\r\n" +
            "                     \"id\":" + masters.countryId + ",\r\n" +
            "                     \"value\":\"" + masters.countryValue + "\"\r\n" +
            "                  }";
            // Country is always sent. Province becomes either a full object or an explicit null,
            // while an empty city is left out entirely, so the two optional members are treated
            // differently.
            if (!string.IsNullOrEmpty(masters.provinceValue))
            {
                requestQuery += ",\r\n" +
                "                  \"province\":{\r\n" +
                "                     \"id\":" + masters.provinceId + ",\r\n" +
                "                     \"value\":\"" + masters.provinceValue + "\"\r\n" +
                "                  }";
            }
            else
            {
                requestQuery += ",\r\n" +
                "                  \"province\":null";
            }
            // When cityValue is empty no city member is written, and the location object ends
            // after province.
            if (!string.IsNullOrEmpty(masters.cityValue))
            {
                requestQuery += ",\r\n" +
                "                  \"city\":{\r\n" +
                "                     \"id\":" + masters.cityId + ",\r\n" +
                "                     \"value\":\"" + masters.cityValue + "\"\r\n" +
                "                  }";
            }


            requestQuery += "\r\n" +
            "               },\r\n" +//need dummy data to pass for the attached lead sources... 
            "               \"leadSourceList\":[],\r\n" +
            "               \"leadSource\":[]\r\n" +
            "            }";


            return requestQuery;
        }

        /// <summary>
        /// Builds the brochure body: coverImageId and productsPerPage go in unquoted, and each
        /// drawing contributes its id, a render string taken from drawingScreenshots at the same
        /// index, and its product ids.
        /// </summary>
        public static string BrochureInfo(string coverImageId, SpecResult spec, string productsPerPage, List<string> drawingScreenshots)
        {

            string requestQuery = "{\r\n                " +
                "\"coverImageId\":" + coverImageId + ",\r\n                " +
                "\"drawings\":[\r\n                     {";

            // drawingScreenshots is indexed in step with spec.drawings, so it needs at least as
            // many entries; fewer make the List indexer throw ArgumentOutOfRangeException.
            for (int i = 0; i < spec.drawings.Length; i++)
            {
                requestQuery += "\"id\":" + spec.drawings[i].id + ",\r\n                            " +
                    "\"drawingRender\": \"" + drawingScreenshots[i] + "\",\r\n                            " +
                    "\"products\":[";
                foreach (ProductResult product in spec.drawings[i].products)
                {
                    requestQuery += product.id + ",";
                }
                // Product ids are written as "7,8," and the trailing comma is removed, giving
                // [7,8]. A drawing with no products keeps "[]".
                if(spec.drawings[i].products.Length != 0) //drops the extra comma
                {
                    requestQuery = requestQuery.Remove(requestQuery.Length - 1);
                }

                requestQuery += "]\r\n                    },{";
            }
            // For example, one drawing with id 5 and products 7 and 8 ends as
            // ...\"products\":[7,8] },{ ; the two removals drop "{" and then ",", leaving a single
            // closed object before "],".
            if (spec.drawings.Length != 0)
            {
                //remove extra ,{ from the last iteration
                requestQuery = requestQuery.Remove(requestQuery.Length - 1);
                requestQuery = requestQuery.Remove(requestQuery.Length - 1);
            }
            else
            {
                // With no drawings, the opening "{" is closed directly, so drawings is sent as an
                // array holding one empty object.
                requestQuery += "}";
            }


            requestQuery += "],\r\n                " +
                 "\"numOfProducts\":" + productsPerPage + "}";

            Debug.Log(requestQuery);
            return requestQuery;
        }

        /// <summary>
        /// Wraps the cover image id and an optional contact inside a "data" object. The contact's
        /// string fields are quoted but not passed through FixIncompatibleChars.
        /// </summary>
        public static string SpecBookletInfo(string coverImageId, ContactInfo contactInfo)
        {

            string requestQuery = "\r\n" +
            "            {\r\n" +
            "                \"data\":\r\n" +
            "                {\r\n" +
            "                    \"coverImageId\":" + coverImageId + ",\r\n" +
            "                    \"contact\":\r\n" +
            "                         {";
            // The contact's fields are written only when the contact has a non-empty name;
            // otherwise contact is sent as an empty object.
            if (!string.IsNullOrEmpty(contactInfo.name))
            {
                requestQuery += "\"id\": " + contactInfo.id + ", \r\n" +
                           "                           \"type\": \"" + contactInfo.type + "\",\r\n" +
                           "                           \"name\": \"" + contactInfo.name + "\",\r\n" +
                           "                           \"phone\": \"" + contactInfo.phone + "\",";
                if (!string.IsNullOrEmpty(requestQuery))
                {
                    requestQuery += "\"email\": \"" + contactInfo.email + "\",";
                }

                requestQuery += "\"fileId\": \"" + contactInfo.fileId + "\"";

            }

            // Closes the contact object, the data object and the outer object, in that order.
            requestQuery += "}\r\n" +
            "                }\r\n" +
            "            }";
            Debug.Log(requestQuery);
            return requestQuery;
        }


        /// <summary>
        /// Country, province and city ids are sent here as quoted strings, while firmTypeId is
        /// unquoted. Name, company, job title, email, password and address pass through
        /// FixIncompatibleChars; location names and postalZip do not.
        /// </summary>
        public static string SignUpData(SignUp signUp)
        {

            return "{\r\n                " +
            "\"lastName\":\"" + Utils.FixIncompatibleChars(signUp.lastName) + "\",\r\n                " +
            "\"companyName\":\"" + Utils.FixIncompatibleChars(signUp.companyName) + "\",\r\n                " +
            "\"firmTypeId\":" + signUp.firmTypeId + ",\r\n                " +
            "\"location\":{\r\n" +
            "                      \"country\":{\r\n" +
            "                         \"id\":\"" + signUp.countryId + "\",\r\n" +
            "                         \"value\":\"" + signUp.countryName + "\"\r\n" +
            "                      },\r\n" +
            "                      \"province\":{\r\n" +
            "                         \"id\":\"" + signUp.provinceId + "\",\r\n" +
            "                         \"value\":\"" + signUp.provinceName + "\"\r\n" +
            "                      },\r\n" +
            "                      \"city\":{\r\n" +
            "                         \"id\":\"" + signUp.cityId + "\",\r\n" +
            "                         \"value\":\"" + signUp.cityName + "\"\r\n" +
            "                      }\r\n" +
            "                   },\r\n" +
            "                \"postalZip\":\"" + signUp.postalZip + "\",\r\n" +
            "                \"jobTitle\":\"" + Utils.FixIncompatibleChars(signUp.jobTitle) + "\",\r\n" +
            "                \"firstName\":\"" + Utils.FixIncompatibleChars(signUp.firstName) + "\",\r\n" +
            "                \"confirmPassword\":\"" + Utils.FixIncompatibleChars(signUp.confirmPassword) + "\",\r\n" +
            "                \"password\":\"" + Utils.FixIncompatibleChars(signUp.password) + "\",\r\n" +
            "                \"email\":\"" + Utils.FixIncompatibleChars(signUp.email) + "\",\r\n" +
                 "                \"address1\":\"" + Utils.FixIncompatibleChars(signUp.address) + "\"\r\n" +
            "            }";
        }

        public static string MastersSpecProjectData(string specName, string mastersId)
        {
            // The spec name is cleaned and quoted; mastersId is quoted as given, so the project id
            // goes out as a JSON string.
            return "{\"name\":\"" + Utils.FixIncompatibleChars(specName) + "\",\"projectId\":\"" + mastersId + "\"}";
        }


        // Copys all drawings in a spec to a masters project
        public static string MastersCopyDrawingsQuery(CopyMastersDrawingsToProjectQuery specDrawingIds)
        {
            // Uses Unity's JsonUtility rather than Newtonsoft, which serializes the public and
            // [SerializeField] fields of the object, not its properties.
            return JsonUtility.ToJson(specDrawingIds);
        }

        /// <summary>
        /// A public, mutable static body holding an empty specs array. Any code that reassigns it
        /// changes what every later user reads.
        /// </summary>
        public static string MastersCopyToProjectQuery = "{\"specs\":[]}";

        

        //used to pass into all next queries
        private static string GetDatabase(ENVIRONMENT env)
        {
            // Maps three environments to their schema names, and every SQL builder below puts the
            // result in front of its table names.
            if (env == ENVIRONMENT.DataQA) {
                return "ats_system_qa_test";
            }
            else if (env == ENVIRONMENT.staging) {
                return "staging_ats_system";
            }
            else if (env == ENVIRONMENT.uat) {
                return "uat_ats_system";
            }
            else {
                // Any other environment returns this marker text, and it ends up in the query
                // where the schema name would go.
                return "ENVIRONMENT NOT SUPPORTED!";
            }
        }

        // Escapes a value so it can be placed inside a quoted SQL literal
        private static string EscapeSql(string value)
        {
            // Doubles each backslash and each single quote, so O'Brien\x becomes O''Brien\\x. A
            // null value stays null, and concatenating null in C# adds nothing, so a null id ends
            // up as ''.
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }


        //UPDATERS
        public static string UpdateSeriesSmartAssetBool(ENVIRONMENT env, string seriesID) {
            // Sets the smartAssets column to '1' on the series row whose id matches.
            return "UPDATE " + GetDatabase(env) + ".series s1 SET s1.`smartAssets` = '1' WHERE s1.`id` = '" + EscapeSql(seriesID) + "';";
        }

        //UPDATERS

        public static string UpdateSeriesStatusToVSBReady(ENVIRONMENT env, string seriesID) {
            // Sets the series row's test_status column to the fixed value '4' for the matching id;
            // UpdateProductStatusToVSBReady does the same for a product row.
            return "UPDATE " + GetDatabase(env) + ".series s1 SET s1.`test_status` = '4' WHERE s1.`id` = '" + EscapeSql(seriesID) + "';";
        }

        public static string UpdateProductStatusToVSBReady(ENVIRONMENT env, string productID) {
            return "UPDATE " + GetDatabase(env) + ".product p1 SET p1.`test_status` = '4' WHERE p1.`id` = '" + EscapeSql(productID) + "';";
        }





        //SERIES VSB MEDIA QUERY BUILDER

        //---- CHECKERS ----
        public static string CheckSeriesVsbMediaBySeries(ENVIRONMENT env, string seriesId) {
            // The check builders return SELECT * statements filtered on a single column, leaving
            // it to the caller to decide from the rows returned whether a record exists.
            return "SELECT * FROM " + GetDatabase(env) + ".series_vsb_media vm WHERE vm.`seriesId` = '" + EscapeSql(seriesId) + "' ;";
        }
        public static string CheckSeriesVsbMediaById(ENVIRONMENT env, string id) {
            return "SELECT * FROM " + GetDatabase(env) + ".series_vsb_media vm WHERE vm.`id` = '" + EscapeSql(id) + "' ;";
        }

		public static string CheckSeriesByName(ENVIRONMENT env, string seriesName) {
			return "SELECT * FROM " + GetDatabase(env) + ".series s WHERE s.`name` = '" + EscapeSql(seriesName) + "' ;";
		}
		public static string CheckSeriesById(ENVIRONMENT env, string id) {
			return "SELECT * FROM " + GetDatabase(env) + ".series s WHERE s.`id` = '" + EscapeSql(id) + "' ;";
		}

        //---- INSERTORS ----
        public static string InsertIntoSeriesVsbMediaLink(ENVIRONMENT env, string seriesId, string vsbMediaId) {
            // The table name has no schema prefix here, so the insert resolves against the
            // connection's current database rather than the one GetDatabase would name.
            return "INSERT INTO series_vsb_media (seriesId, vsbMediaId) VALUES ('" + EscapeSql(seriesId) + "', '" + EscapeSql(vsbMediaId) + "')";
        }
        //---- UPDATORS ----
        public static string UpdateSeriesVsbMedia(ENVIRONMENT env, string seriesId, string vsbMediaId, string previousMediaId) {
            // Only the link row for this series that currently points at previousMediaId is
            // repointed; other media links of the same series stay as they are.
            return "UPDATE " + GetDatabase(env) + ".series_vsb_media vm SET vm.`vsbMediaId`= '" + EscapeSql(vsbMediaId) + "' WHERE vm.`seriesId` = '" + EscapeSql(seriesId) + "' AND vm.`vsbMediaId` = '" + EscapeSql(previousMediaId) + "';";
        }



        //PRODUCT VSB MEDIA QUERY BUILDER

        //---- CHECKERS ----
        public static string CheckProductVsbMediaByProductId(ENVIRONMENT env, string productId) {
            return "SELECT * FROM " + GetDatabase(env) + ".product_vsb_media vm WHERE vm.`productId` = '" + EscapeSql(productId) + "' ;";
        }
        public static string CheckProductVsbMediaById(ENVIRONMENT env, string id) {
            return "SELECT * FROM " + GetDatabase(env) + ".product_vsb_media vm WHERE vm.`id` = '" + EscapeSql(id) + "' ;";
        }

		public static string CheckProductByProductNumber(ENVIRONMENT env, string productNumber) {
			return "SELECT * FROM " + GetDatabase(env) + ".product p WHERE p.`productNumber` = '" + EscapeSql(productNumber) + "' ;";
		}

		//-------------------
		//VSB MEDIA BASE QUERY BUILDER
		//---- CHECKERS ----
		public static string CheckVsbMediaBaseById(ENVIRONMENT env, string id) {
            return "SELECT * FROM " + GetDatabase(env) + ".vsb_media vm WHERE vm.`id` = '" + EscapeSql(id) + "' ;";
        }
        public static string CheckVsbMediaBaseByBundleInfo(ENVIRONMENT env, string assetBundle, string assetBundleVersion) {
            // Looks up a media record by its bundle name and version alone, whatever its type;
            // CheckVsbMediaBase adds type to the match.
            return "SELECT * FROM " + GetDatabase(env) + ".vsb_media vm WHERE vm.`assetBundle` = '" + EscapeSql(assetBundle) + "' AND vm.`assetBundleVersion` = '" + EscapeSql(assetBundleVersion) + "';";
        }
        //---- INSERTORS ----
        public static string InsertIntoVsbMediaBase(ENVIRONMENT env, string type, string assetBundle, string assetBundleVersion) {
            return "INSERT INTO " + GetDatabase(env) + ".vsb_media (type, assetBundle, assetBundleVersion) VALUES ('" + EscapeSql(type) + "', '" + EscapeSql(assetBundle) + "', '" + EscapeSql(assetBundleVersion) + "')";
        }
        //---- CHECKERS PART 2 ----
        public static string CheckVsbMediaBase(ENVIRONMENT env, string type, string assetBundle, string assetBundleVersion) {
            return "SELECT * FROM " + GetDatabase(env) + ".vsb_media vm WHERE vm.`type` = '" + EscapeSql(type) + "' AND vm.`assetBundle` = '" + EscapeSql(assetBundle) + "' AND vm.`assetBundleVersion` = '" + EscapeSql(assetBundleVersion) + "' ;";
        }
        //---- UPDATORS ----
        public static string UpdateVsbMediaBase(ENVIRONMENT env, string id, string type, string assetBundle, string assetBundleVersion) {
            // The type appears only in the WHERE clause, so it is never changed; a type that does
            // not match the row's leaves it untouched.
            return "UPDATE " + GetDatabase(env) + ".vsb_media vm SET vm.`assetBundle` = '" + EscapeSql(assetBundle) + "', vm.`assetBundleVersion` = '" + EscapeSql(assetBundleVersion) + "' WHERE vm.`id` = '" + EscapeSql(id) + "' AND vm.`type` = '" + EscapeSql(type) + "' ;";
        }


        //---- INSERTORS ----
        public static string InsertIntoProductVsbMediaLink(ENVIRONMENT env, string productId, string vsbMediaId) {
            // Like the series link insert, this names the table without a schema prefix.
            return "INSERT INTO product_vsb_media (productId, vsbMediaId) VALUES ('" + EscapeSql(productId) + "', '" + EscapeSql(vsbMediaId) + "')";
        }
        //---- UPDATORS ----
        public static string UpdateProductVsbMedia(ENVIRONMENT env, string id, string productId, string vsbMediaId) {
            // Rewrites both columns of one link row selected by its own id.
            return "UPDATE " + GetDatabase(env) + ".product_vsb_media SET productId = '" + EscapeSql(productId) + "', vsbMediaId = '" + EscapeSql(vsbMediaId) + "' WHERE `id` = '" + EscapeSql(id) + "' ;";
        }

        //STEP 3.5.1 ONLY
        public static string UpdateProductLinksInSeries(ENVIRONMENT env, string seriesId, string vsbMediaId) {
            // The subquery selects every product of the series, so each of their existing media
            // link rows is repointed at once. Products with no link row are not affected, because
            // UPDATE only changes rows that already exist.
            return "UPDATE " + GetDatabase(env) + ".product_vsb_media SET vsbMediaId = '" + EscapeSql(vsbMediaId) + "' WHERE productId IN (SELECT id FROM " + GetDatabase(env) + ".product WHERE seriesId = '" + EscapeSql(seriesId) + "');";
        }



        //---------------------------------------------------------------------------------------------------------------------------

        //OFFSETS

        //---- CHECKERS ----
        public static string CheckSeriesVsbMountingOffsetsBySeries(ENVIRONMENT env, string seriesId) {
            return "SELECT * FROM " + GetDatabase(env) + ".series_vsb_mounting_offsets vm WHERE vm.`seriesId` = '" + EscapeSql(seriesId) + "' ;";
        }
        public static string CheckSeriesVsbMountingOffsetsById(ENVIRONMENT env, string id) {
            return "SELECT * FROM " + GetDatabase(env) + ".series_vsb_mounting_offsets vm WHERE vm.`id` = '" + EscapeSql(id) + "' ;";
        }


        public static string CheckProductVsbMountingOffsetsByProductId(ENVIRONMENT env, string productId) {
            return "SELECT * FROM " + GetDatabase(env) + ".product_vsb_mounting_offsets vm WHERE vm.`productId` = '" + EscapeSql(productId) + "' ;";
        }
        public static string CheckProductVsbMountingOffsetsById(ENVIRONMENT env, string id) {
            return "SELECT * FROM " + GetDatabase(env) + ".product_vsb_mounting_offsets vm WHERE vm.`id` = '" + EscapeSql(id) + "' ;";
        }



        public static string CheckVsbMountingOffsetsBaseById(ENVIRONMENT env, string id) {
            return "SELECT * FROM " + GetDatabase(env) + ".vsb_mounting_offsets vm WHERE vm.`id` = '" + EscapeSql(id) + "' ;";
        }
        //---- INSERTORS ----
        public static string InsertMountingOffsets(ENVIRONMENT env, string mountHeight, string handicapHeight, string childHeight, string mountTop,
            string mountUnder, string mountCountertop, string OBCHeight, string ADAHeight, string NBCHeight) {

            // The returned text holds two statements separated by a semicolon: a SELECT of the
            // whole table, then the INSERT.
            string insertStr = "SELECT * FROM " + GetDatabase(env) + ".vsb_mounting_offsets; INSERT INTO " + GetDatabase(env) + ".vsb_mounting_offsets (";
            string middle = ") VALUES (";
            string columnStr = "";
            string valueStr = "";

            // Each non-empty value appends its column name and its quoted, escaped value in the
            // same order, so the column and value lists stay aligned; null or empty values leave
            // their column out of the insert.
            if (!string.IsNullOrEmpty(mountHeight))
            {
                columnStr += ", mountHeight";
                valueStr += ", '" + EscapeSql(mountHeight) + "'";
            }
            if (!string.IsNullOrEmpty(handicapHeight))
            {
                columnStr += ", handicapHeight";
                valueStr += ", '" + EscapeSql(handicapHeight) + "'";
            }
            if (!string.IsNullOrEmpty(childHeight))
            {
                columnStr += ", childHeight";
                valueStr += ", '" + EscapeSql(childHeight) + "'";
            }
            if (!string.IsNullOrEmpty(mountTop))
            {
                columnStr += ", mountTop";
                valueStr += ", '" + EscapeSql(mountTop) + "'";
            }
            if (!string.IsNullOrEmpty(mountUnder))
            {
                columnStr += ", mountUnder";
                valueStr += ", '" + EscapeSql(mountUnder) + "'";
            }
            if (!string.IsNullOrEmpty(mountCountertop))
            {
                columnStr += ", mountCountertop";
                valueStr += ", '" + EscapeSql(mountCountertop) + "'";
            }
            if (!string.IsNullOrEmpty(OBCHeight)) {
                columnStr += ", OBCHeight";
                valueStr += ", '" + EscapeSql(OBCHeight) + "'";
            }
            if (!string.IsNullOrEmpty(ADAHeight)) {
                columnStr += ", ADAHeight";
                valueStr += ", '" + EscapeSql(ADAHeight) + "'";
            }
            if (!string.IsNullOrEmpty(NBCHeight)) {
                columnStr += ", NBCHeight";
                valueStr += ", '" + EscapeSql(NBCHeight) + "'";
            }

            // With only mountHeight "10" and childHeight "5", the lists are ", mountHeight,
            // childHeight" and ", '10', '5'", and Trim removes the leading commas. With every
            // value empty, both lists are empty and the text ends "() VALUES ();".
            columnStr = columnStr.Trim(',');
            valueStr = valueStr.Trim(',');
            valueStr += ");";

            return (insertStr + columnStr + middle + valueStr);
        }



        public static string CheckVsbMountingOffsetBase(ENVIRONMENT env, string mountHeight, string handicapHeight, string childHeight, string mountTop,
            string mountUnder, string mountCountertop, string OBCHeight, string ADAHeight, string NBCHeight) {

            // Every one of the nine columns is constrained, either by equality or by IS NULL for
            // an empty argument. A row only matches when all nine agree, which pairs with
            // InsertMountingOffsets leaving out the same empty values.
            string matchCheckerStr = "SELECT * FROM " + GetDatabase(env) + ".vsb_mounting_offsets m WHERE ";
            if (!string.IsNullOrEmpty(mountHeight))
            {
                matchCheckerStr += "m.mountHeight = '" + EscapeSql(mountHeight) + "'";
            }
            else
            {
                // The first condition has no leading AND, which is why mountHeight is handled
                // first and every later branch starts with "AND".
                matchCheckerStr += "m.mountHeight IS NULL ";
            }
            if (!string.IsNullOrEmpty(handicapHeight))
            {
                matchCheckerStr += "AND m.handicapHeight = '" + EscapeSql(handicapHeight) + "' ";
            }
            else
            {
                matchCheckerStr += "AND m.handicapHeight IS NULL ";
            }
            if (!string.IsNullOrEmpty(childHeight))
            {
                matchCheckerStr += "AND m.childHeight = '" + EscapeSql(childHeight) + "' ";
            }
            else
            {
                matchCheckerStr += "AND m.childHeight IS NULL ";
            }
            if (!string.IsNullOrEmpty(mountTop))
            {
                matchCheckerStr += "AND m.mountTop = '" + EscapeSql(mountTop) + "' ";
            }
            else
            {
                matchCheckerStr += "AND m.mountTop IS NULL ";
            }
            if (!string.IsNullOrEmpty(mountUnder))
            {
                matchCheckerStr += "AND m.mountUnder = '" + EscapeSql(mountUnder) + "' ";
            }
            else
            {
                matchCheckerStr += "AND m.mountUnder IS NULL ";
            }
            if (!string.IsNullOrEmpty(mountCountertop))
            {
                matchCheckerStr += "AND m.mountCountertop = '" + EscapeSql(mountCountertop) + "' ";
            }
            else
            {
                matchCheckerStr += "AND m.mountCountertop IS NULL ";
            }
            if (!string.IsNullOrEmpty(OBCHeight)) {
                matchCheckerStr += "AND m.OBCHeight = '" + EscapeSql(OBCHeight) + "' ";
            } else {
                matchCheckerStr += "AND m.OBCHeight IS NULL ";
            }
            if (!string.IsNullOrEmpty(ADAHeight)) {
                matchCheckerStr += "AND m.ADAHeight = '" + EscapeSql(ADAHeight) + "' ";
            } else {
                matchCheckerStr += "AND m.ADAHeight IS NULL ";
            }
            // The last column's clause also ends the statement with a semicolon, whichever branch
            // is taken.
            if (!string.IsNullOrEmpty(NBCHeight)) {
                matchCheckerStr += "AND m.NBCHeight = '" + EscapeSql(NBCHeight) + "' ;";
            } else {
                matchCheckerStr += "AND m.NBCHeight IS NULL ;";
            }

            return matchCheckerStr;
        }


        //---- INSERTORS ----
        public static string InsertIntoSeriesMountingOffsetsLink(ENVIRONMENT env, string seriesId, string vsbMountingOffsetsId) {
            return "INSERT INTO series_vsb_mounting_offsets (seriesId, vsbMountingOffsetsId) VALUES ('" + EscapeSql(seriesId) + "', '" + EscapeSql(vsbMountingOffsetsId) + "')";
        }
        //---- UPDATORS ----
        public static string UpdateSeriesMountingOffsetsLink(ENVIRONMENT env, string id, string seriesId, string vsbMountingOffsetsId) {
            // The WHERE clause names the id column through schema and table, so it points at the
            // same table as the UPDATE target.
            return "UPDATE " + GetDatabase(env) + ".series_vsb_mounting_offsets SET seriesId = '" + EscapeSql(seriesId) + "', vsbMountingOffsetsId = '" + EscapeSql(vsbMountingOffsetsId) + "' WHERE " + GetDatabase(env) + ".`series_vsb_mounting_offsets`.`id` = '" + EscapeSql(id) + "' ;";
        }

        //---- INSERTORS ----
        public static string InsertIntoProductMountingOffsetsLink(ENVIRONMENT env, string productId, string vsbMountingOffsetsId) {
            // The table name has no schema prefix, so the insert goes to the connection's current
            // database.
            return "INSERT INTO product_vsb_mounting_offsets (productId, vsbMountingOffsetsId) VALUES ('" + EscapeSql(productId) + "', '" + EscapeSql(vsbMountingOffsetsId) + "')";
        }
        //---- UPDATORS ----
        public static string UpdateProductMountingOffsetsLink(ENVIRONMENT env, string id, string productId, string vsbMountingOffsetsId) {
            // Same shape as the series version: both foreign keys of one link row are rewritten,
            // selected by the row's own id.
            return "UPDATE " + GetDatabase(env) + ".product_vsb_mounting_offsets SET productId = '" + EscapeSql(productId) + "', vsbMountingOffsetsId = '" + EscapeSql(vsbMountingOffsetsId) + "' WHERE " + GetDatabase(env) + ".`product_vsb_mounting_offsets`.`id` = '" + EscapeSql(id) + "' ;";
        }
    }
}
