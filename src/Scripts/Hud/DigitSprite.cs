/*
 * Shows one decimal digit by playing a named clip on a tk2d animated sprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class DigitSprite : BaseMonoBehaviour
{
	public tk2dAnimatedSprite SpriteDigit;

	private static Dictionary<int, string> AnimDic = new Dictionary<int, string>()
	{
		{0, "00"},
		{1, "01"},
		{2, "02"},
		{3, "03"},
		{4, "04"},
		{5, "05"},
		{6, "06"},
		{7, "07"},
		{8, "08"},
		{9, "09"},
	};

	public void updateDigit(int _digit)
	{
		// Clamping keeps the lookup in range, so 12 plays "09" and -3 plays "00".
		int d = Mathf.Clamp(_digit, 0, 9);
		SpriteDigit.Play(AnimDic[d]);
	}

	public float Alpha
	{
		get
		{
			return SpriteDigit.color.a;
		}
		set
		{
			SpriteDigit.color = SpriteDigit.color.a(value);
		}
	}
}
