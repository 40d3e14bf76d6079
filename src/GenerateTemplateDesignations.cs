/// <summary>
/// One cell of a generation template: G plain ground, E and L an empty cell (L also a line enemy),
/// I item, C chest, B box, K key, Bl square stone, S round stone, AB admin stone.
/// </summary>
public enum GenerateTemplateDesignations
{
    G,
    E,
    I,
    C,
    B,
    K,
    Bl,
    S,
    AB,
    L
}
