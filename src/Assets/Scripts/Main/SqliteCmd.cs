/// <summary>
/// SQL words that DbAccess builds its queries from (keys of DbAccess.SqliteCmdDict).
/// </summary>
public enum SqliteCmd
{
    Select,
    InsertInto,
    Update,
    Delete,
    Where,
    From,
    OrderBy,
    Asc,
    Desc,
    Attach,
    Database,
    As,
}

/// <summary>
/// Comparison operators of DbAccess's conditions (keys of DbAccess.SqliteOpDict).
/// </summary>
public enum SqliteOp
{
    Equal,
    Not_Equal,
    Less_Than,
    Great_than,
    Less_Equal,
    Great_Equal,
}
