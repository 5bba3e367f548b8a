/*
 * Saves a fan block's settings as a diff against its prefab and restores them. save covers wind
 * range and the same switch, tick, direction, start-state, material and Stick fields as the
 * antenna serializer, using the same key names. It writes a field only when the instance differs
 * from the prefab, so an unchanged fan produces an empty object. load assigns only the keys
 * present, so it relies on the actor already holding prefab values for the fields left out.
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

public static class BtmBlockFan                       
{
	/// <summary>
	/// global:: resolves to the component type, not this same-named static class.
	/// </summary>
	public static JsonObject save(global::BtmBlockFan _actor,global::BtmBlockFan _prefab)
	{
		JsonObject result = new JsonObject();
		// MaxWindRange is compared as a whole number; example: prefab 4 and instance 6 writes
		// MaxWindRange with 6.
		if(_actor.MaxWindRange != _prefab.MaxWindRange)
			result.Add("MaxWindRange", _actor.MaxWindRange);
		// != on strings compares contents, not references.
		if(_actor.SwitchID != _prefab.SwitchID)
			result.Add("SwitchID", _actor.SwitchID);
		if(_actor.HideSwitchIdIcon != _prefab.HideSwitchIdIcon)
			result.Add("HideSwitchIdIcon", _actor.HideSwitchIdIcon);
		if(_actor.TickChannel != _prefab.TickChannel)
			result.Add("TickChannel", _actor.TickChannel);
		if(_actor.Tick1 != _prefab.Tick1)
			result.Add("Tick1", _actor.Tick1);
		if(_actor.Tick2 != _prefab.Tick2)
			result.Add("Tick2", _actor.Tick2);
		if(_actor.Tick3 != _prefab.Tick3)
			result.Add("Tick3", _actor.Tick3);
		if(_actor.Tick4 != _prefab.Tick4)
			result.Add("Tick4", _actor.Tick4);
		if(_actor.SwitchCount != _prefab.SwitchCount)
			result.Add("SwitchCount", _actor.SwitchCount);
		if(_actor.Direction != _prefab.Direction)
			result.Add("Direction", _actor.Direction);
		if(_actor.StartClosed != _prefab.StartClosed)
			result.Add("StartClosed", _actor.StartClosed);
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
	/// Any field whose key is absent stays as it is, so loading an empty object changes nothing.
	/// </summary>
	public static void load(global::BtmBlockFan _actor,JsonObject _json)
	{
		JsonValue value;
		// Read back with an int cast, matching the whole-number field.
		if(_json.TryGetValue("MaxWindRange", out value))
			_actor.MaxWindRange = (int)value;
		if(_json.TryGetValue("SwitchID", out value))
			_actor.SwitchID = (string)value;
		if(_json.TryGetValue("HideSwitchIdIcon", out value))
			_actor.HideSwitchIdIcon = (bool)value;
		if(_json.TryGetValue("TickChannel", out value))
			_actor.TickChannel = (int)value;
		if(_json.TryGetValue("Tick1", out value))
			_actor.Tick1 = (bool)value;
		if(_json.TryGetValue("Tick2", out value))
			_actor.Tick2 = (bool)value;
		if(_json.TryGetValue("Tick3", out value))
			_actor.Tick3 = (bool)value;
		if(_json.TryGetValue("Tick4", out value))
			_actor.Tick4 = (bool)value;
		if(_json.TryGetValue("SwitchCount", out value))
			_actor.SwitchCount = (int)value;
		// The stored number is cast to eDirection with no check that it is a defined member.
		if(_json.TryGetValue("Direction", out value))
			_actor.Direction = (eDirection)(int)value;
		if(_json.TryGetValue("StartClosed", out value))
			_actor.StartClosed = (bool)value;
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
