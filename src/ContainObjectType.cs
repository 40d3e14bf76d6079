/// <summary>
/// What a filled block holds. Stone is any stone that can be broken or dropped, AdminStone the
/// square stone that nothing removes.
/// </summary>
public enum ContainObjectType
{
    None,
    Item,
    Stone,
    AdminStone
}
