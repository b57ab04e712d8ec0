using System;
using System.Collections.Generic;

namespace DataSql
{
    /// <summary>
    /// What a parameter object holds: the table, the selected columns, the columns with their
    /// values and the conditions.
    /// </summary>
    [Serializable]
    public class ParamData
    {
        public string From { get; set; }
        public string Select { get; set; }
        public Dictionary<string, object> Colunms { get; } = new Dictionary<string, object>();
        public List<Condition> Where { get; } = new List<Condition>();
    }

    [Serializable]
    public class Condition
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public Cp Cp { get; set; }
    }

    [Serializable]
    public abstract class ParamBase
    {
        private readonly ParamData _data = new ParamData();

        public ParamData GetData()
        {
            return _data;
        }

        protected void AddWhere(string name, object value, Cp cp)
        {
            _data.Where.Add(new Condition { Name = name, Value = value, Cp = cp });
        }
    }

    /// <summary>select … from … where …</summary>
    [Serializable]
    public class ParamQuery : ParamBase
    {
        public static ParamQuery Instance()
        {
            return new ParamQuery();
        }

        public ParamQuery Select(string columns)
        {
            GetData().Select = columns;
            return this;
        }

        public ParamQuery From(string table)
        {
            GetData().From = table;
            return this;
        }

        /// <summary>No cp, or null, compares equal; Like is "contains".</summary>
        public ParamQuery AndWhere(string name, object value, Cp? cp = null)
        {
            AddWhere(name, value, cp ?? Cp.Equal);
            return this;
        }
    }

    /// <summary>
    /// insert into … ; QParam finds the row again by its required values, and the mapping column
    /// is the reference that the server fills later with a new head's key.
    /// </summary>
    [Serializable]
    public class ParamInsert : ParamBase
    {
        private string _mapping;

        public ParamQuery QParam { get; } = new ParamQuery();

        public ParamInsert Insert(string table)
        {
            GetData().From = table;
            return this;
        }

        public ParamInsert Column(string name, object value)
        {
            GetData().Colunms[name] = value;
            return this;
        }

        public ParamInsert SetMapping(string column)
        {
            _mapping = column;
            return this;
        }

        public ParamInsert SetMappingColumn(object value)
        {
            if (_mapping != null)
            {
                Column(_mapping, value);
            }
            return this;
        }
    }

    /// <summary>update … set … where …</summary>
    [Serializable]
    public class ParamUpdate : ParamBase
    {
        public ParamUpdate Colunm(string name, object value)
        {
            GetData().Colunms[name] = value;
            return this;
        }

        public ParamUpdate WhereAnd(string name, object value)
        {
            AddWhere(name, value, Cp.Equal);
            return this;
        }
    }

    /// <summary>delete from … where …; with no condition every row goes.</summary>
    [Serializable]
    public class ParamDelete : ParamBase
    {
        public ParamDelete From(string table)
        {
            GetData().From = table;
            return this;
        }

        public ParamDelete Where(string name, object value)
        {
            AddWhere(name, value, Cp.Equal);
            return this;
        }
    }

    /// <summary>A database function called by name with named arguments.</summary>
    [Serializable]
    public class ParamSp
    {
        internal string SpName { get; private set; }
        internal Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();

        public ParamSp Name(string name)
        {
            SpName = name;
            return this;
        }

        public ParamSp Parameter(string name, object value)
        {
            Parameters[name] = value;
            return this;
        }

        /// <summary>
        /// Out parameters are not passed: a database function returns them as result columns.
        /// </summary>
        public ParamSp ParameterOut(string name, DataTypes type)
        {
            return this;
        }
    }
}
