/*
 * Turns rows held as column-name dictionaries into DataSql parameter objects. Inserts, updates and
 * deletes are built against the table model Mdata, queries against the view model Mvdata, each
 * with From set to the model's type name. ForeachRow drives the builders: it keeps only keys that
 * are properties of the model and tags each with a code from Attrindex, taken from the property's
 * first custom attribute, or 0. GetSave and GetLobject route change sets keyed ins, upd and del to
 * the matching builder and drop rows for which a builder returns null. CheckInsRows reports, per
 * row, which unique or not-null columns are empty.
 */
using DataSql;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VallaVan
{
    public class RowToParam
    {
        /// <summary>
        /// Table model; its type name and property attributes drive inserts, updates and deletes.
        /// </summary>
        ModelBase Mdata { get; set; }

        /// <summary>
        /// View model; its type name is the source for queries and, by default, for CheckInsRow.
        /// </summary>
        ModelBase Mvdata { get; set; }

        public RowToParam(ModelBase m,ModelBase v)
        {
            Mdata = m;
            Mvdata = v;
        }

        /// <summary>
        /// Maps the type name of a property's first custom attribute to the code the builders
        /// switch on; any other attribute, or none, gives 0, which the builders treat as a plain
        /// column.
        /// </summary>
        Dictionary<string, int> Attrindex = new Dictionary<string, int>()
        {
            {"PrimaryKeyAttribute",1},
            {"UniqueValueAttribute",2},
            {"NotNullValueAttribute",3},
            {"RefeneceKeyAttribute",4},
            {"DefaultValueAttribute",5 },
            {"ModuleAttribute",6},
            {"DeleteValueIsextendAttribute",7}
        };
              
        /// <summary>
        /// Keeps the keys of dld: for ins with 2 rows and del with 1 row, the result has lists
        /// under ins and del, each shorter if rows are dropped.
        /// </summary>
        public Dictionary<string, List<object>> GetSave(Dictionary<string, List<Dictionary<string,object>>> dld,bool delisprocedure=false)
        {
            Dictionary<string, List<object>> rd = new Dictionary<string, List<object>>();

            foreach (KeyValuePair<string, List<Dictionary<string, object>>> item in dld)
            {
                rd.Add(item.Key, GetLobject(item.Key,item.Value,delisprocedure));
            }

            return rd;
        }

        /// <summary>
        /// Any flg other than ins, upd or del yields an empty list. With delisprocedure each delete
        /// becomes a deldetail procedure call, which needs an autoid that int.Parse accepts in
        /// every row.
        /// </summary>
        public List<object> GetLobject(string flg, List<Dictionary<string,object>> ld,bool delisprocedure)
        {
            List<object> param = new List<object>();

            for (int i = 0; i < ld.Count; i++)
            {
                object o = null;

                if (flg == "ins")
                {
                    o = GetInsert(ld[i]);
                }
                else if (flg == "upd")
                {
                    o = GetUpdate(ld[i]);
                }
                else if (flg == "del")
                {
                    if (delisprocedure)
                    {
                        o = GetDelete(int.Parse(ld[i]["autoid"].ToString()));
                    }
                    else
                    {
                        o = GetDelete(ld[i]);
                    }
                }

                // Builders return null for rows they refuse, such as an insert missing a required
                // value; those rows are left out without notice.
                if (o != null)
                {
                    param.Add(o);
                }
            }

            return param;
        }

        /// <summary>
        /// Any cp other than "like" compares with equality, and all conditions are joined with
        /// AndWhere.
        /// </summary>
        public ParamQuery GetQuery(Dictionary<string,object> row,string cp= "like")
        {
            ParamQuery param = new ParamQuery();

            Type ty = Mvdata.GetType();

            param.GetData().From = ty.Name;

            foreach (KeyValuePair<string, object> item in row)
            {
                // A key that is not a property of the view model is skipped.
                if (ty.GetProperty(item.Key) == null) continue;

                if (cp == "like")
                {
                    param.AndWhere(item.Key, item.Value, Cp.Like);
                }
                else
                {
                    param.AndWhere(item.Key, item.Value, Cp.Equal);
                }
            }

            return param;
        }

        /// <summary>
        /// Query over the whole view with no conditions.
        /// </summary>
        public ParamQuery GetQuery()
        {
            ParamQuery param = new ParamQuery();
            Type ty = Mvdata.GetType();
            param.GetData().From = ty.Name;
            return param;
        }

        /// <summary>
        /// Columns are written by attribute code: the primary key (1) never, a default-valued
        /// column (5) only when non-empty, a reference key (4) when present and otherwise passed to
        /// SetMapping, and unique (2) or not-null (3) values are written and also added as
        /// conditions to QParam. Any other code is written as is.
        /// </summary>
        public ParamInsert GetInsert(Dictionary<string, object> row)
        {
            Type ty = Mdata.GetType();
            ParamInsert param = new ParamInsert();
            param.GetData().From = ty.Name;
            param.QParam.GetData().From = ty.Name;

            bool isrnull = false;
            ForeachRow(row,ty,(KeyValuePair<string,object> ky,int index,object val)=>
            {
                if (index == 5)
                {
                    if (!(string.IsNullOrEmpty(val.ToString())))
                    {
                        param.Column(ky.Key, val);
                    }
                }
                else
                {
                    // An empty unique or not-null value sets isrnull, which makes the whole row's
                    // result null.
                    if (index == 2)
                    {
                        if (string.IsNullOrEmpty(val.ToString()))
                        {
                            isrnull = true;
                        }
                        else
                        {
                            param.Column(ky.Key, val);
                            param.QParam.AndWhere(ky.Key, val, null);
                        }
                    }
                    else if (index == 3)
                    {
                        if (string.IsNullOrEmpty(val.ToString()))
                        {
                            isrnull = true;
                        }
                        else
                        {
                            param.Column(ky.Key, val);
                            param.QParam.AndWhere(ky.Key, val, null);
                        }
                    }
                    else if (index == 4)
                    {
                        if (!(string.IsNullOrEmpty(val.ToString())))
                        {
                            param.Column(ky.Key, val);
                        }
                        else
                        {
                            param.SetMapping(ky.Key);
                        }
                    }
                    else if (index != 1)
                    {
                        param.Column(ky.Key, val);
                    }
                }

            });

            // Example: for the row {code: "", name: "x"} with code not-null, this returns null and
            // GetLobject skips the row.
            if (isrnull)
            {
                return null;
            }

            return param;
        }

        /// <summary>
        /// The key column (1) goes to the WHERE clause, unique columns (2) are left untouched, and
        /// every other model column is set.
        /// </summary>
        public ParamUpdate GetUpdate(Dictionary<string, object> row)
        {
            Type ty = Mdata.GetType();

            ParamUpdate param = new ParamUpdate();

            param.GetData().From = ty.Name;

            bool isrnull = false;

            ForeachRow(row, ty, (KeyValuePair<string, object> ky, int index, object objval) =>
            {
                // Uses the raw value rather than the converted one from ForeachRow, so null is
                // mapped to empty text here.
                object val = ky.Value;

                if (val==null)
                {
                    val = "";
                }

                if (index == 1)
                {
                    if (val.ToString() == "")
                    {
                        isrnull = true;
                    }

                    param.WhereAnd(ky.Key, val);
                }
                else if (index!=2)
                {
                    param.Colunm(ky.Key, val);
                }
            });

            // A row holding only key or unique columns has nothing to set, and a row without its
            // key would update every row, so both are dropped as well.
            if (isrnull||param.GetData().Colunms.Count==0||param.GetData().Where.Count==0)
            {
                return null;
            }

            return param;
        }

        /// <summary>
        /// Only key columns (1) become conditions, and columns tagged 7 add a condition equal to 0;
        /// all other columns are ignored.
        /// </summary>
        public ParamDelete GetDelete(Dictionary<string, object> row)
        {          
            Type ty = Mdata.GetType();
            ParamDelete param = new ParamDelete();
            param.GetData().From = ty.Name;

            bool isrnull = false;
            // A row without its key would delete every row, so it is dropped.
            bool haskey = false;

            ForeachRow(row, ty, (KeyValuePair<string, object> ky, int index, object objval) =>
            {
                object val = ky.Value;

                if (val == null)
                {
                    val = "";
                }

                if (index == 1)
                {
                    haskey = true;
                    if (val.ToString() == "")
                    {
                        isrnull = true;
                    }

                    param.Where(ky.Key, val);
                }
                else if (index == 7)
                {
                    param.Where(ky.Key,0);
                }
            });

            if (isrnull || !haskey)
            {
                return null;
            }

            return param;
        }

        /// <summary>
        /// Used when delisprocedure is set: the deldetail procedure gets the model's type name as
        /// tablename along with the row id.
        /// </summary>
        public ParamSp GetDelete(int autoid)
        {
            Type ty = Mdata.GetType();

            ParamSp param = new ParamSp();

            param.Name("deldetail")
                .Parameter("tablename", ty.Name)
                .Parameter("autoid",autoid);

            return param;
        }

        /// <summary>
        /// In parameters are added in the order the dictionary enumerates them, followed by any out
        /// parameters with their DataTypes.
        /// </summary>
        public ParamSp GetProcedure(string spname, Dictionary<string, object> inrow,Dictionary<string,DataTypes> outrow=null)
        {
            ParamSp param = new ParamSp();

            param.Name(spname);

            foreach (KeyValuePair<string, object> item in inrow)
            {
                param.Parameter(item.Key, item.Value);
            }

            if (outrow!=null)
            {
                foreach (KeyValuePair<string, DataTypes> item in outrow)
                {
                    param.ParameterOut(item.Key, item.Value);
                }
            }

            return param;
        }

        /// <summary>
        /// Keys without a matching public property on ty are skipped. Only the first attribute
        /// GetCustomAttributes returns is examined, so a property with several attributes is
        /// classed by that one alone.
        /// </summary>
        public void ForeachRow(Dictionary<string, object> row,Type ty,Action<KeyValuePair<string, object>,int,object> action)
        {
            foreach (KeyValuePair<string, object> item in row)
            {
                var property = ty.GetProperty(item.Key);

                if (property != null)
                {
                    object val = GetVal(property.PropertyType.Name, item.Value);

                    Attribute[] attrs = Attribute.GetCustomAttributes(property);

                    if (attrs.Length != 0)
                    {
                        string attrname = attrs[0].GetType().Name;

                        if (Attrindex.Keys.Contains(attrname))
                        {
                            action(item, Attrindex[attrname], val);
                        }
                        else
                        {
                            action(item, 0, val);
                        }
                    }
                    else
                    {
                        action(item, 0, val);
                    }

                }
            }
        }

        /// <summary>
        /// Returns the value's text, with null turned into empty text.
        /// </summary>
        public object GetVal(string valflag,object val)
        {
            if (val==null)
            {
                return "";
            }

            return val.ToString();
        }

        /// <summary>
        /// Keys are the indexes of failing rows; if only row 2 lacks code, a not-null column, the
        /// result is {2: ["code"]}. An empty result means every row passed.
        /// </summary>
        public Dictionary<int,List<string>> CheckInsRows(List<Dictionary<string, object>> rows, bool checkviewmodel = true)
        {
            Dictionary<int, List<string>> rl = new Dictionary<int, List<string>>();

            for (int i = 0; i < rows.Count; i++)
            {
                List<string> l = CheckInsRow(rows[i], checkviewmodel);
                if (l.Count > 0)
                {
                    rl.Add(i, l);
                }
            }
            return rl;
        }

        public List<string> CheckInsRow(Dictionary<string, object> row,bool checkviewmodel=true)
        {
            // Checks against the view model by default; passing false uses the table model's
            // attributes.
            Type ty =checkviewmodel? Mvdata.GetType():Mdata.GetType();
            List<string> lcolumns = new List<string>();

            ForeachRow(row, ty, (KeyValuePair<string, object> ky, int attributeindex, object objval) =>
            {
                if (attributeindex==2||attributeindex==3)
                {
                    // Both null and empty text count as missing.
                    if (ky.Value==null||string.IsNullOrEmpty(ky.Value.ToString()))
                    {
                        lcolumns.Add(ky.Key);
                    }
                }
            });

            return lcolumns;
        }

        /// <summary>
        /// Conditions are joined with AND, and any condition other than like, equals and noequals
        /// is ignored.
        /// </summary>
        public ParamQuery GetQuery(List<InterFaceQueryData> lr)
        {
            ParamQuery  param = new ParamQuery();
            Type ty = Mvdata.GetType();

            param.GetData().From = ty.Name;

            foreach (var item in lr)
            {
                if (item.QueryCondition == "like")
                {
                    param.AndWhere(item.QueryName, item.Queryvalue, Cp.Like);
                }
                else if (item.QueryCondition == "equals")
                {
                    param.AndWhere(item.QueryName, item.Queryvalue, Cp.Equal);
                }
                else if (item.QueryCondition == "noequals")
                {
                    param.AndWhere(item.QueryName, item.Queryvalue, Cp.NoEqual);
                }
            }

            return param;
        }
    }
}
