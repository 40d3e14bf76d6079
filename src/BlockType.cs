/// <summary>
/// A saved block's kind, stored as an int in the BlockType column of DBDataUBlock.
/// </summary>
public enum BlockType
{
    EMPTY = 0,
    FILL = 1
}
