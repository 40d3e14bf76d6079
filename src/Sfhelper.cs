using System;
using System.Text;

namespace Extentions
{
/// <summary>
/// SpriteFlag helper.
/// </summary>
public static class SFHelper
{
	/// <summary>
	/// This function converts a SpriteFlag bitmap into a string
	/// </summary>
	public static string SpriteFlagToString(SpriteFlags flag)
	{
		// Names take the form "d", then "_" and border letters l,t,r,b, then "_" and corner digits
		// 1-4, then "_" and one revision digit; empty groups are omitted, so Left|Top|Angle2|Rev3
		// gives "d_lt_2_3".
		var sb = new StringBuilder("d");
		//Borders
		var ssBorders = new StringBuilder();
		var ssCorners = new StringBuilder();
		if ((flag & SpriteFlags.Left) == SpriteFlags.Left)
		{
			ssBorders.Append('l');
		}
		if ((flag & SpriteFlags.Top) == SpriteFlags.Top)
		{
			ssBorders.Append('t');
		}
		if ((flag & SpriteFlags.Right) == SpriteFlags.Right)
		{
			ssBorders.Append('r');
		}
		if ((flag & SpriteFlags.Bottom) == SpriteFlags.Bottom)
		{
			ssBorders.Append('b');
		}
		if (ssBorders.Length > 0)
		{
			sb.Append('_').Append(ssBorders);
		}

		//Corners
		if ((flag & SpriteFlags.Angle1) == SpriteFlags.Angle1)
		{
			ssCorners.Append('1');
		}
		if ((flag & SpriteFlags.Angle2) == SpriteFlags.Angle2)
		{
			ssCorners.Append('2');
		}
		if ((flag & SpriteFlags.Angle3) == SpriteFlags.Angle3)
		{
			ssCorners.Append('3');
		}
		if ((flag & SpriteFlags.Angle4) == SpriteFlags.Angle4)
		{
			ssCorners.Append('4');
		}
		if (ssCorners.Length > 0)
		{
			sb.Append('_').Append(ssCorners);
		}

		//Adding the ilust type
		if ((flag & SpriteFlags.Rev1) == SpriteFlags.Rev1)
		{
			sb.Append("_1");
		}
		else if ((flag & SpriteFlags.Rev2) == SpriteFlags.Rev2)
		{
			sb.Append("_2");
		}
		else if ((flag & SpriteFlags.Rev3) == SpriteFlags.Rev3)
			sb.Append("_3");
		else if ((flag & SpriteFlags.Rev4) == SpriteFlags.Rev4)
			sb.Append("_4");
		else
			sb.Append("_1");

		return sb.ToString();
	}

	private static bool Contains(string str, char c)
	{
		if (str != null)
		{
			for (int i = 0; i < str.Length; i++)
			{
				if (str[i] == c)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Get the SpriteFlags given a string
	/// </summary>
	public static SpriteFlags StringToSpriteFlags(this string name)
	{
		// A null or empty name parses as a plain Rev1 tile with no borders or corners.
		if (string.IsNullOrEmpty(name))
		{
			return SpriteFlags.Rev1;
		}

		var flags = (SpriteFlags)0;

		// Letters are found anywhere in the name, including the leading "d", so any name prefix
		// with l, t, r or b also sets border flags.
		if (Contains(name, 'l'))
		{
			flags |= SpriteFlags.Left;
		}
		if (Contains(name, 't'))
		{
			flags |= SpriteFlags.Top;
		}
		if (Contains(name, 'r'))
		{
			flags |= SpriteFlags.Right;
		}
		if (Contains(name, 'b'))
		{
			flags |= SpriteFlags.Bottom;
		}

		// The last "_" and the revision digit after it are cut off so that digit is not read as a
		// corner; a name with no "_" makes LastIndexOf return -1 and Substring throws.
		string s = name.Substring(0, name.LastIndexOf('_'));
		if (Contains(s, '1'))
		{
			flags |= SpriteFlags.Angle1;
		}
		if (Contains(s, '2'))
		{
			flags |= SpriteFlags.Angle2;
		}
		if (Contains(s, '3'))
		{
			flags |= SpriteFlags.Angle3;
		}
		if (Contains(s, '4'))
		{
			flags |= SpriteFlags.Angle4;
		}

		// Only the final character is taken as the revision, so a name not ending in 1-4 gets no
		// Rev flag.
		char c = name[name.Length - 1];
		if (c == '1')
		{
			flags |= SpriteFlags.Rev1;
		}
		if (c == '2')
		{
			flags |= SpriteFlags.Rev2;
		}
		if (c == '3')
		{
			flags |= SpriteFlags.Rev3;
		}
		if (c == '4')
		{
			flags |= SpriteFlags.Rev4;
		}

		return flags;
	}

	#region Determiners

	/// <summary>
	/// True if there is a top-right OuterCorner in the given flags
	/// </summary>  
	public static bool TopRightCorner(SpriteFlags flags)
	{
		return ((flags & SpriteFlags.Angle1) == SpriteFlags.Angle1);
	}

	/// <summary>
	/// True if there is a top-left OuterCorner in the given flags
	/// </summary>
	public static bool TopLeftCorner(SpriteFlags flags)
	{
		return ((flags & SpriteFlags.Angle2) == SpriteFlags.Angle2);
	}

	/// <summary>
	/// True if there is a bottom-left OuterCorner in the given flags
	/// </summary>
	public static bool BottomLeftCorner(SpriteFlags flags)
	{
		return ((flags & SpriteFlags.Angle3) == SpriteFlags.Angle3);
	}

	/// <summary>
	/// True if there is a bottom-right OuterCorner in the given flags
	/// </summary>
	public static bool BottomRightCorner(SpriteFlags flags)
	{
		return ((flags & SpriteFlags.Angle4) == SpriteFlags.Angle4);
	}

	/// <summary>
	/// True if there is a left Side in the given flags
	/// </summary>
	public static bool LeftBorder(SpriteFlags flags)
	{
		return ((flags & SpriteFlags.Left) == SpriteFlags.Left);
	}

	/// <summary>
	/// True if there is a right Side in the given flags
	/// </summary>
	public static bool RightBorder(SpriteFlags flags)
	{
		return ((flags & SpriteFlags.Right) == SpriteFlags.Right);
	}

	/// <summary>
	/// True if there is a top Side in the given flags
	/// </summary>
	public static bool TopBorder(SpriteFlags flags)
	{
		return ((flags & SpriteFlags.Top) == SpriteFlags.Top);
	}

	/// <summary>
	/// True if there is a bottom Side in the given flags
	/// </summary>
	public static bool BottomBorder(SpriteFlags flags)
	{
		return ((flags & SpriteFlags.Bottom) == SpriteFlags.Bottom);
	}
	#endregion
}
}
