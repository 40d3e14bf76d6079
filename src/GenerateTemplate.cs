/*
 * Stores a rectangular grid of tile designations as a flat list in x-major order, where tile (x,
 * y) is at index x * SizeY + y. Changing SizeX or SizeY rebuilds the list, keeping the tiles that
 * overlap the old grid and filling new ones with G.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GenerateTemplate : MonoBehaviour
{
    [SerializeField]
    public GenerateTemplateTypes type;
    [SerializeField, HideInInspector]
    private int sizeX;
    [SerializeField, HideInInspector]
    private int sizeY;

    [SerializeField]
    int[,] _template;

    public List<GenerateTemplateDesignations> template;

    public int SizeX
    {
        get
        {
            return sizeX;
        }
        set
        {
            // The new size is stored before resizing, and the old value is passed for the changed
            // dimension only.
            int oldValue = sizeX;
            sizeX = value;
            if (oldValue != sizeX)
            {
                ResizeTilesArray(oldValue, SizeY);
            }
        }
    }
    public int SizeY
    {
        get
        {
            return sizeY;
        }
        set
        {
            int oldValue = sizeY;
            sizeY = value;
            if (oldValue != sizeY)
            {
                ResizeTilesArray(SizeX, oldValue);
            }
        }
    }

    [ExecuteInEditMode]
    public void ResizeTilesArray(int oldX, int oldY)
    {
        // Skips the rebuild only when the list exists and neither dimension has changed.
        if (template != null && oldX == SizeX && oldY == SizeY)
        {
            return;
        }

        var temp = template;
        template = new List<GenerateTemplateDesignations>();
        // Tiles are read from the old list using the old dimensions. For example, going from 2x3
        // to 3x2, new tile (1,1) reads old index 1*3+1 = 4, and row x = 2 is filled with G.
        for (int i = 0; i < SizeX; i++)
        {
            for (int j = 0; j < SizeY; j++)
            {
                GenerateTemplateDesignations val = GenerateTemplateDesignations.G;
                if (temp != null && i < oldX && j < oldY)
                {
                    val = GetTileValue(temp, i, j, oldX, oldY);
                }
                template.Add(val);
            }
        }
    }

    public bool IsHaveTileWithType(GenerateTemplateDesignations type)
    {
        // Scans the whole flat list for any tile of the given type.
        return template.Contains(type);
    }

    public GenerateTemplateDesignations GetTileValue(int x, int y)
    {
        return GetTileValue(template, x, y, SizeX, SizeY);
    }

    GenerateTemplateDesignations GetTileValue(List<GenerateTemplateDesignations> list, int x, int y, int lengthX, int lengthY)
    {
        // Only the flat index is range-checked; out of range, G is returned. An out-of-range y can
        // therefore wrap onto another row: with SizeY 3, tile (0,5) reads index 5, which is tile
        // (1,2).
        int i = x * lengthY + y;
        if (i >= list.Count || i < 0)
        {
            return GenerateTemplateDesignations.G;
        }
        return list[i];
    }

    public void SetTileValue(int x, int y, GenerateTemplateDesignations value)
    {
        SetTileValue(template, x, y, value, SizeX, SizeY);
    }

    void SetTileValue(List<GenerateTemplateDesignations> list, int x, int y, GenerateTemplateDesignations value, int lengthX, int lengthY)
    {
        // There is no range check here; an index outside the list throws
        // ArgumentOutOfRangeException.
        int i = x * lengthY + y;
        list[i] = value;
    }
}
