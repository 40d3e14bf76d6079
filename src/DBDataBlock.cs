/*
 * Serializable grid block record with an integer position and dig, floor-fall and thicket flags.
 */
using Mono.Data.Sqlite;
using System;

[Serializable]
public class DBDataBlock : DBDataAbstract
{
    public bool IsDigable;
 
	public int PositionX;
    public int PositionY;

    public bool IsFloorFall;
    public bool IsThicket;
}
