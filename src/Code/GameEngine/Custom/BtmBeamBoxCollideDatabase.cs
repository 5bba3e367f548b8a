/*
 * Stores per-mask tuning for a beam box collider and its light: a collider center and size, plus a
 * light offset and z angle, with one entry for each of ten masks. The Tweak methods copy an entry
 * onto a collider or transform, and the Write methods copy a collider or transform back into that
 * entry, so values adjusted in the scene can be captured and reapplied. Masks are resolved through
 * a fixed table, and an unknown mask logs an error and changes nothing.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
internal class BtmBeamBoxCollideDatabaseItem
{
	public Vector2 Center;
	public Vector2 Size;

	public Vector2 LightOffset;
	public float LightAngle;
}

public class BtmBeamBoxCollideDatabase : BaseScriptableObject {

	[SerializeField] BtmBeamBoxCollideDatabaseItem[] items;
	/// <summary>
	/// Maps a mask to its slot in items. The six masks with two of the low four bits set take slots
	/// 0 to 5, and the four single-bit masks take slots 6 to 9; its Count fixes the array length.
	/// </summary>
	private static Dictionary<int,int> MaskEntryID = new Dictionary<int,int>()
		{
			{  3, 0 },
			{  5, 1 },
			{  6, 2 },
			{  9, 3 },
			{ 10, 4 },
			{ 12, 5 },

			{  1, 6 },
			{  2, 7 },
			{  4, 8 },
			{  8, 9 }
		};

	protected override void OnEnable()
	{
		if (items == null || items.Length != MaskEntryID.Count)
		{
			// Resize keeps the existing entries and pads or truncates the array to the table size;
			// new slots start null and are filled below, so lookups don't read a null entry.
			System.Array.Resize(ref items, MaskEntryID.Count);
			for (int i = 0; i < items.Length; ++i)
			{
				if (items[i] == null)
				{
					items[i] = new BtmBeamBoxCollideDatabaseItem();
				}
			}
		}
	}


	public void TweakBeamCollider(int _mask, ref BtmBeamBoxCollider _collider)
	{
		int idx;
		if (MaskEntryID.TryGetValue(_mask, out idx))
		{
			var entry = items[idx];

			_collider.Size = entry.Size;
			_collider.Center = entry.Center;
		}
		else
		{
			Debug.LogError("Mask doesn't exists: " + _mask, _collider.gameObject);
		}
	}
	public void WriteBeamColliderTweak(int _mask, BtmBeamBoxCollider _collider)
	{
		int idx;
		if (MaskEntryID.TryGetValue(_mask, out idx))
		{
			var entry = items[idx];

			// entry refers to the stored item itself, so these assignments update the database in
			// place.
			entry.Size = _collider.Size;
			entry.Center = _collider.Center;
		}
		else
		{
			Debug.LogError("Mask doesn't exists: " + _mask, _collider.gameObject);
		}
	}

	public void TweakLightOffsetsAngle(int _mask, Transform _tr)
	{
		int idx;
		if (MaskEntryID.TryGetValue(_mask, out idx))
		{
			var entry = items[idx];

			Vector3 tmp = _tr.localPosition;
			tmp.x = entry.LightOffset.x;
			tmp.y = entry.LightOffset.y;
			_tr.localPosition = tmp;

			Vector3 tmprot = _tr.localEulerAngles;
			tmprot.z = entry.LightAngle;
			_tr.localEulerAngles = tmprot;
		}
		else
		{
			Debug.LogError("Mask doesn't exists: " + _mask, _tr.gameObject);
		}
	}
	public void WriteLightOffsetsAngle(int _mask, Transform _tr)
	{
		int idx;
		if (MaskEntryID.TryGetValue(_mask, out idx))
		{
			var entry = items[idx];

			entry.LightOffset.x = _tr.localPosition.x;
			entry.LightOffset.y = _tr.localPosition.y;

			entry.LightAngle = _tr.localEulerAngles.z;
		}
		else
		{
			Debug.LogError("Mask doesn't exists: " + _mask, _tr.gameObject);
		}
	}

}
