/*
 * Builds SQL text from a parameter object's table, column and condition names, binds every value
 * as a numbered parameter, and runs the command on the single connection that the constructor
 * opens. Tr starts a transaction; each command made after that by Command joins it until commit or
 * rollback clears it. Queries and function calls return their rows as string-keyed dictionaries
 * built by Read. Insert, Update, Delete and Procedure return what ExecuteNonQuery reports.
 * Placeholder names come from the command's own parameter count, so no two placeholders in one
 * command share a name.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Npgsql;
using NpgsqlTypes;

namespace DataSql
{
    /// <summary>
    /// Runs the parameter objects on PostgreSQL over one connection, opened from the named
    /// connection string. Every value is a parameter; names go into the SQL as they are.
    /// </summary>
    public class ServiceBase
    {
        private readonly NpgsqlConnection _conn;
        /// <summary>
        /// Set by Tr and cleared by commit or rollback; while it is null, commands run outside any
        /// transaction.
        /// </summary>
        private NpgsqlTransaction _tr;

        public ServiceBase(string name)
        {
            _conn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings[name].ConnectionString);
            _conn.Open();
        }

        public void Tr()
        {
            _tr = _conn.BeginTransaction();
        }

        public void commit()
        {
            _tr.Commit();
            _tr = null;
        }

        public void rollback()
        {
            // Does nothing when no transaction is open, so an error path can call it whether or
            // not Tr ran.
            if (_tr != null)
            {
                _tr.Rollback();
                _tr = null;
            }
        }

        public List<dynamic> GetDynamicList(ParamQuery p)
        {
            var d = p.GetData();
            var cmd = Command();
            // With no Select every column comes back; for example, AndWhere("code", "-1",
            // Cp.Like).AndWhere("name", "nut", Cp.NoEqual) on l_goods gives "select * from l_goods
            // where code like @p0 and name <> @p1".
            cmd.CommandText = "select " + (d.Select ?? "*") + " from " + d.From + Where(cmd, d.Where);
            return Read(cmd);
        }

        public List<dynamic> GetDynamicList(ParamSp p)
        {
            return Read(Call(p));
        }

        /// <summary>An empty string leaves its column out, so the column's default applies.</summary>
        public int Insert(ParamInsert p)
        {
            var d = p.GetData();
            var cmd = Command();
            // Only values equal to "" are dropped; null and DBNull stay and are bound as NULL. If
            // every column is dropped, the row is inserted with default values.
            var cols = d.Colunms.Where(c => !"".Equals(c.Value)).ToList();
            // Keys and placeholders come from the same filtered list, so they pair up in order:
            // billcode "SO-2" and itemcount "7" give "(billcode, itemcount) values (@p0, @p1)".
            cmd.CommandText = "insert into " + d.From
                + (cols.Count == 0
                    ? " default values"
                    : " (" + string.Join(", ", cols.Select(c => c.Key)) + ") values ("
                      + string.Join(", ", cols.Select(c => Add(cmd, c.Value))) + ")");
            return cmd.ExecuteNonQuery();
        }

        public int Update(ParamUpdate p)
        {
            var d = p.GetData();
            var cmd = Command();
            // The set values are bound before the conditions, so they take the lower parameter
            // numbers. ParamUpdate has no method that sets From, so the table is whatever the
            // caller put into GetData().From.
            cmd.CommandText = "update " + d.From + " set "
                + string.Join(", ", d.Colunms.Select(c => c.Key + " = " + Add(cmd, c.Value)))
                + Where(cmd, d.Where);
            return cmd.ExecuteNonQuery();
        }

        public int Delete(ParamDelete p)
        {
            var d = p.GetData();
            var cmd = Command();
            // An empty condition list leaves no where clause, and every row of the table is
            // removed.
            cmd.CommandText = "delete from " + d.From + Where(cmd, d.Where);
            return cmd.ExecuteNonQuery();
        }

        public int Procedure(ParamSp p)
        {
            // Runs the same select as GetDynamicList(ParamSp) but does not read the rows.
            return Call(p).ExecuteNonQuery();
        }

        /// <summary>select * from name(arg => @p0, …)</summary>
        private NpgsqlCommand Call(ParamSp p)
        {
            var cmd = Command();
            // Arguments are passed by name with "=>", so the dictionary's order does not have to
            // match the function's declared order.
            cmd.CommandText = "select * from " + p.SpName + "("
                + string.Join(", ", p.Parameters.Select(a => a.Key + " => " + Add(cmd, a.Value))) + ")";
            return cmd;
        }

        private NpgsqlCommand Command()
        {
            // The transaction is captured when the command is created, so a command made before Tr
            // stays outside it.
            return new NpgsqlCommand { Connection = _conn, Transaction = _tr };
        }

        private static string Where(NpgsqlCommand cmd, List<Condition> where)
        {
            if (where.Count == 0) return "";
            // Conditions are joined with "and". Like wraps the value in "%" on both sides, so "-1"
            // matches "A-10". Cp.Equal, and any value other than Like or NoEqual, gives "=".
            return " where " + string.Join(" and ", where.Select(w =>
                w.Cp == Cp.Like ? w.Name + " like " + Add(cmd, "%" + w.Value + "%")
                : w.Name + (w.Cp == Cp.NoEqual ? " <> " : " = ") + Add(cmd, w.Value)));
        }

        /// <summary>
        /// A string goes untyped, so that PostgreSQL converts it to the column's or argument's
        /// type; so does an empty value.
        /// </summary>
        private static string Add(NpgsqlCommand cmd, object value)
        {
            // Using the current count gives p0, p1 and so on in the order Add is called, which is
            // the order the placeholders appear in the text.
            var name = "p" + cmd.Parameters.Count;
            var p = new NpgsqlParameter(name, value ?? DBNull.Value);
            if (value == null || value is string || value is DBNull)
            {
                p.NpgsqlDbType = NpgsqlDbType.Unknown;
            }
            cmd.Parameters.Add(p);
            return "@" + name;
        }

        private static List<dynamic> Read(NpgsqlCommand cmd)
        {
            var rows = new List<dynamic>();
            using (var r = cmd.ExecuteReader())
            {
                while (r.Read())
                {
                    var row = new Dictionary<string, object>();
                    for (int i = 0; i < r.FieldCount; i++)
                    {
                        // Column names become the keys, so if a name repeats, the later column's
                        // value wins. A SQL NULL is stored as whatever GetValue returns for it.
                        row[r.GetName(i)] = r.GetValue(i);
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }
    }
}
