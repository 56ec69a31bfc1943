/*
 * Builds Windows Search queries against the SystemIndex catalog and turns their results into
 * Record objects. Both BuildQuery overloads set the same sorting, term expansion and file: scope,
 * add one restriction (a work id or a file-name suffix), and append the property names as extra
 * select columns in list order. ExecuteQuery opens an OLE DB connection from the helper and reads
 * every row as a list of invariant-culture strings. Only after the connection is closed does it
 * construct one Record per row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;

using Microsoft.Search.Interop;

namespace CalroVex.MercuryCommonHistoryService
{
    public static class Search
    {
        public static ISearchQueryHelper BuildQuery(uint workId, List<string> properties)
        {
            CSearchManager manager = new CSearchManager();
            ISearchCatalogManager catalogManager = manager.GetCatalog("SystemIndex");
            ISearchQueryHelper queryHelper = catalogManager.GetQueryHelper();

            // Results come back sorted by file name in ascending order, and term expansion is
            // switched off.
            queryHelper.QuerySorting = "System.Filename ASC";
            queryHelper.QueryTermExpansion = _SEARCH_TERM_EXPANSION.SEARCH_TERM_NO_EXPANSION;
            queryHelper.QueryWhereRestrictions = "AND scope='file:'";

            // The where clause is a chain of AND terms; for example, work id 42 gives "AND
            // scope='file:' AND workid=42 ".
            queryHelper.QueryWhereRestrictions += " AND workid=" + workId.ToString() + " ";

            foreach (string property in properties)
            {
                // Each name is appended with a leading comma after the helper's existing columns,
                // so the list order becomes the column order that follows them.
                queryHelper.QuerySelectColumns += "," + property;
            }

            return queryHelper;
        }

        public static ISearchQueryHelper BuildQuery(string extension, List<string> properties)
        {
            CSearchManager manager = new CSearchManager();
            ISearchCatalogManager catalogManager = manager.GetCatalog("SystemIndex");
            ISearchQueryHelper queryHelper = catalogManager.GetQueryHelper();

            queryHelper.QuerySorting = "System.Filename ASC";
            queryHelper.QueryTermExpansion = _SEARCH_TERM_EXPANSION.SEARCH_TERM_NO_EXPANSION;
            queryHelper.QueryWhereRestrictions = "AND scope='file:'";

            // Single quotes are doubled so the value stays a string literal. Null becomes empty,
            // which turns the pattern into '%' and selects every file.
            string escapedExtension = (extension ?? string.Empty).Replace("'", "''");
            // Suffix match: ".tri" gives System.FileName LIKE '%.tri'.
            queryHelper.QueryWhereRestrictions += " AND System.FileName LIKE '%" + escapedExtension + "' ";

            foreach (string property in properties)
            {
                queryHelper.QuerySelectColumns += "," + property;
            }

            return queryHelper;
        }

        internal static List<Record> ExecuteQuery(ISearchQueryHelper queryHelper)
        {
            List<Record> lr = new List<Record>();

            List<List<string>> records = new List<List<string>>();
            using (OleDbConnection connection = new OleDbConnection(queryHelper.ConnectionString))
            {
                connection.Open();

                // A blank user query adds no search terms, so only the restrictions set above
                // filter the results.
                string sql = queryHelper.GenerateSQLFromUserQuery(" ");

                using (OleDbCommand command = new OleDbCommand(sql, connection))
                {
                    using (OleDbDataReader reader = command.ExecuteReader())
                    {
                        try
                        {
                            while (reader.Read())
                            {
                                try
                                {
                                    List<string> fields = new List<string>();
                                    records.Add(fields);
                                    for (int i = 0; i < reader.FieldCount; i++)
                                    {
                                        // DBNull becomes a null entry, which keeps positions
                                        // aligned with the selected columns.
                                        if (!reader.IsDBNull(i))
                                        {
                                            object val = reader.GetValue(i);
                                            // Int32 values are turned into invariant text, as is
                                            // every other type that is not already a string.
                                            if (val is int intVal)
                                            {
                                                fields.Add(intVal.ToString(CultureInfo.InvariantCulture));
                                            }
                                            else
                                            {
                                                fields.Add(Convert.ToString(val, CultureInfo.InvariantCulture));
                                            }
                                        }
                                        else
                                        {
                                            fields.Add(null);
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    }
                }
            }

            // Records are built outside the read loop, so a row that Record rejects throws to the
            // caller after the connection is closed, and no partial list is returned.
            records.ForEach((ls) =>
            {
                lr.Add(new Record(ls));
            });

            return lr;
        }
    }
}
