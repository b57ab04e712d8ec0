using System;

namespace DataSql
{
    /// <summary>
    /// Base of the table models: the model's type name is the table or view, its properties the
    /// columns. The attributes below mark how RowToParam treats a column.
    /// </summary>
    public class ModelBase
    {
    }

    /// <summary>Key column: never inserted, the condition of an update or delete.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute { }

    /// <summary>Required unique value: inserted and checked, never updated.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UniqueValueAttribute : Attribute { }

    /// <summary>Required value: a row without it is not inserted.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NotNullValueAttribute : Attribute { }

    /// <summary>Reference to a head row; when empty the server fills it with the new head's key.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RefeneceKeyAttribute : Attribute { }

    /// <summary>Column with a database default: inserted only when it has a value.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DefaultValueAttribute : Attribute { }

    /// <summary>Extended flag: a row is deleted only while this column is 0.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DeleteValueIsextendAttribute : Attribute { }

    /// <summary>How a condition compares: Like is "contains".</summary>
    public enum Cp
    {
        Like,
        Equal,
        NoEqual
    }

    /// <summary>
    /// Type of a procedure's out parameter. Out parameters are not passed to a database function;
    /// they come back as its result columns.
    /// </summary>
    public enum DataTypes
    {
    }
}
