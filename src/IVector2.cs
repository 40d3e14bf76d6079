/*
 * Integer grid coordinate that serializes to XML with x and y as attributes. The Vector2
 * constructor rounds each component with Mathf.RoundToInt, which rounds halves to even, so 2.5
 * becomes 2 and 3.5 becomes 4.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[XmlRoot("DBBagData")]
public class IVector2
{

    [XmlAttribute("x")]
    public int x;
    [XmlAttribute("y")]
    public int y;

    public IVector2() { }

    public IVector2(Vector2 v)
    {
        this.x = Mathf.RoundToInt(v.x);
        this.y = Mathf.RoundToInt(v.y);
    }

    public IVector2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public override string ToString()
    {
        return string.Format("{0}:{1}", x, y);
    }
    public Vector2 GetVector2()
    {
        return new Vector2(x, y);
    }
}
