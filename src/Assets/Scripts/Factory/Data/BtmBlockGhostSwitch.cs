/*
 * Saves a ghost switch block as a diff against its prefab and restores it. save covers visibility,
 * switch ID, activation behaviour, the four activable sides, material and the four Stick flags. It
 * writes a field only when it differs from the prefab. load applies only the keys it finds and
 * leaves other fields unchanged. Several keys are shortened (OneShot, N, S, E, W), so save and
 * load must agree on these exact strings.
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

public static class BtmBlockGhostSwitch                       
{
	/// <summary>
	/// global:: selects the component type over this same-named static class.
	/// </summary>
	public static JsonObject save(global::BtmBlockGhostSwitch _actor,global::BtmBlockGhostSwitch _prefab)
	{
		JsonObject result = new JsonObject();
		if(_actor.InvisibleVisual != _prefab.InvisibleVisual)
			result.Add("InvisibleVisual", _actor.InvisibleVisual);
		if(_actor.SwitchID != _prefab.SwitchID)
			result.Add("SwitchID", _actor.SwitchID);
		if(_actor.HideSwitchIdIcon != _prefab.HideSwitchIdIcon)
			result.Add("HideSwitchIdIcon", _actor.HideSwitchIdIcon);
		if(_actor.ToggleActivation != _prefab.ToggleActivation)
			result.Add("ToggleActivation", _actor.ToggleActivation);
		if(_actor.AllowLinkFeedback != _prefab.AllowLinkFeedback)
			result.Add("AllowLinkFeedback", _actor.AllowLinkFeedback);
		// OneShotActivation is stored under the shorter key OneShot, which load must read.
		if(_actor.OneShotActivation != _prefab.OneShotActivation)
			result.Add("OneShot", _actor.OneShotActivation);
		// The activable sides use single-letter keys, which stay distinct from the StickN to
		// StickW keys, so both sets of directional flags coexist in one object.
		if(_actor.ActivableN != _prefab.ActivableN)
			result.Add("N", _actor.ActivableN);
		if(_actor.ActivableS != _prefab.ActivableS)
			result.Add("S", _actor.ActivableS);
		if(_actor.ActivableE != _prefab.ActivableE)
			result.Add("E", _actor.ActivableE);
		if(_actor.ActivableW != _prefab.ActivableW)
			result.Add("W", _actor.ActivableW);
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
	/// Key lookup is per field, so the JSON order does not matter, but the keys here must mirror
	/// those in save.
	/// </summary>
	public static void load(global::BtmBlockGhostSwitch _actor,JsonObject _json)
	{
		JsonValue value;
		if(_json.TryGetValue("InvisibleVisual", out value))
			_actor.InvisibleVisual = (bool)value;
		if(_json.TryGetValue("SwitchID", out value))
			_actor.SwitchID = (string)value;
		if(_json.TryGetValue("HideSwitchIdIcon", out value))
			_actor.HideSwitchIdIcon = (bool)value;
		if(_json.TryGetValue("ToggleActivation", out value))
			_actor.ToggleActivation = (bool)value;
		if(_json.TryGetValue("AllowLinkFeedback", out value))
			_actor.AllowLinkFeedback = (bool)value;
		// Reads OneShot back into OneShotActivation.
		if(_json.TryGetValue("OneShot", out value))
			_actor.OneShotActivation = (bool)value;
		// N, S, E and W refer to the Activable flags here, not the Stick flags.
		if(_json.TryGetValue("N", out value))
			_actor.ActivableN = (bool)value;
		if(_json.TryGetValue("S", out value))
			_actor.ActivableS = (bool)value;
		if(_json.TryGetValue("E", out value))
			_actor.ActivableE = (bool)value;
		if(_json.TryGetValue("W", out value))
			_actor.ActivableW = (bool)value;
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
