/*
 * Serializable block record that extends DBDataBlock with text flags, sprite text and hole-edge
 * data.
 */
using System;

[Serializable]
public class DBDataEmptyBLock : DBDataBlock
{
	public string Flags;
	public string RndSprites;

    public bool HoleEdgeLeft;
    public bool HoleEdgeRight;
    public string Hole; 
    public string HolePosition;
}
