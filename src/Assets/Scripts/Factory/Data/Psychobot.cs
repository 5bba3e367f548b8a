/*
 * Writes a Psychobot's start-left flag, Material and side stick flags as a JSON delta against its
 * prefab and applies such a delta back. Only changed fields are written, and only present keys are
 * read.
 */
using System;
using Boomlagoon.Json;
namespace Factory.Data
{

public static class Psychobot
{
	public static JsonObject save(global::Psychobot _actor,global::Psychobot _prefab)
	{
		JsonObject result = new JsonObject();
		// Example: prefab StartLeft true and actor false gives StartLeft false, while both true
		// writes nothing.
		if(_actor.StartLeft != _prefab.StartLeft)
			result.Add("StartLeft", _actor.StartLeft);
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

	public static void load(global::Psychobot _actor,JsonObject _json)
	{
		JsonValue value;
		// A missing key keeps the actor's own value.
		if(_json.TryGetValue("StartLeft", out value))
			_actor.StartLeft = (bool)value;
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
