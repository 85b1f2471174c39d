/*
 * Parses "#RRGGBB" hex into an opaque Color: "#FF8000" gives (1, ~0.5, 0, 1).
 */
using System;
using UnityEngine;

public class SystemUtil
{
	public static Color HexToColor(string hex)
	{
		int rgb = Convert.ToInt32(hex.TrimStart('#'), 16);
		return new Color((rgb >> 16 & 255) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f, 1);
	}
}
