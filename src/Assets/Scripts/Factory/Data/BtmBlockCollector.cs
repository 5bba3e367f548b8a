/*
 * Saves a collector block as a diff against its prefab and restores it from that diff. save checks
 * a fixed list of fields and records only those where the placed instance differs from the prefab,
 * so an unchanged instance produces an empty JsonObject. load does the reverse: it assigns only
 * the keys it finds and leaves every other field alone. It therefore reproduces the saved state
 * only when the target already holds the prefab's values.
 */
using System;
using UnityEngine;
using Boomlagoon.Json;
using Factory;
using Factory.Addons;
using Factory.Blocks;
using Factory.Model;
using Factory.Scenes;
using Factory.Scenes.LeFort;
using Factory.Data;
using Factory.Inputs;
using InternalRealtimeCSG;
using TMD;
using eKeys = Factory.Inputs.Keys;
using File = System.IO.File;
using Object = UnityEngine.Object;

namespace Factory.Data
{

public static class BtmBlockCollector                       
{
	/// <summary>
	/// The global:: qualifier is required because this static class has the same name as the
	/// component; unqualified, the parameter type would resolve to this class.
	/// </summary>
	public static JsonObject save(global::BtmBlockCollector _actor,global::BtmBlockCollector _prefab)
	{
		JsonObject result = new JsonObject();
		if(_actor.WaitedMaterial != _prefab.WaitedMaterial)
			result.Add("WaitedMaterial", _actor.WaitedMaterial);
		// Example: if the prefab waits for 3 blocks and the instance for 5, only NumBlockWaited
		// with 5 is written.
		if(_actor.NumBlockWaited != _prefab.NumBlockWaited)
			result.Add("NumBlockWaited", _actor.NumBlockWaited);
		if(_actor.CompleteAction != _prefab.CompleteAction)
			result.Add("CompleteAction", _actor.CompleteAction);
		if(_actor.Material != _prefab.Material)
			result.Add("Material", _actor.Material);
		if(_actor.StickN != _prefab.StickN)
			result.Add("StickN", _actor.StickN);
		if(_actor.StickS != _prefab.StickS)
			result.Add("StickS", _actor.StickS);
		if(_actor.StickE != _prefab.StickE)
			result.Add("StickE", _actor.StickE);
		if(_actor.StickW != _prefab.StickW)
			result.Add("StickW", _actor.StickW);
		return result;
	}

	/// <summary>
	/// Absent keys are skipped, not reset, so missing fields keep whatever the actor already has.
	/// </summary>
	public static void load(global::BtmBlockCollector _actor,JsonObject _json)
	{
		JsonValue value;
		if(_json.TryGetValue("WaitedMaterial", out value))
			_actor.WaitedMaterial = (eMaterial)(int)value;
		if(_json.TryGetValue("NumBlockWaited", out value))
			_actor.NumBlockWaited = (int)value;
		if(_json.TryGetValue("CompleteAction", out value))
			_actor.CompleteAction = (global::BtmBlockCollector.eCompleteAction)(int)value;
		if(_json.TryGetValue("Material", out value))
			_actor.Material = (eMaterial)(int)value;
		if(_json.TryGetValue("StickN", out value))
			_actor.StickN = (bool)value;
		if(_json.TryGetValue("StickS", out value))
			_actor.StickS = (bool)value;
		if(_json.TryGetValue("StickE", out value))
			_actor.StickE = (bool)value;
		if(_json.TryGetValue("StickW", out value))
			_actor.StickW = (bool)value;
	}
}}
