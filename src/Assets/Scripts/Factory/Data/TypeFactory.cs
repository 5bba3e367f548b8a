/*
 * Routes saving and loading of an actor's parameters to a per-type static save or load method,
 * chosen by a string switch on a class name. Item in JsonFactory.cs calls the two-argument forms,
 * which take the name from the actor's runtime type; the three-argument forms let a caller name
 * the type explicitly. Both switches list the same 45 type names in the same order, and any other
 * name ends in an exception, so a new actor type needs a case in both switches before it can be
 * saved and loaded. Save pairs the actor with its prefab, while load takes only the JSON to apply.
 */
using Boomlagoon.Json;
using System;
 
namespace Factory.Data
{	
	/// <summary>
	/// Holds no state; each method only forwards to the matching type's own static method.
	/// </summary>
	public static class TypeFactory
	{
        /// <summary>
        /// GetType().Name is the short runtime class name with no namespace, so dispatch follows
        /// the actual subclass. A subclass of a listed type that is not itself listed falls to the
        /// default case and throws, even when its base type is listed.
        /// </summary>
        public static JsonObject save(ActorBase _actor, ActorBase _prefab)
        { return save(_actor, _actor.GetType().Name, _prefab); }

        /// <summary>
        /// The switch compares the string exactly and case-sensitively. If _actorType names a type
        /// the actor is not, the cast in that case throws InvalidCastException. A null _prefab
        /// casts to null without error and reaches the called save as null.
        /// </summary>
        public static JsonObject save(ActorBase _actor, string _actorType, ActorBase _prefab)
        {
            // Each cast uses global:: so the actor type is taken from the global namespace. The
            // unqualified class name before .save is looked up from Factory.Data outward, so the
            // two can name different classes.
            switch (_actorType)
            {
                // Each case returns that type's JSON as is, so the shape of the object is decided
                // by the called save, not here.
                case "BtmMoveTile":
                    return BtmMoveTile.save((global::BtmMoveTile)_actor,(global::BtmMoveTile) _prefab);
                // Base types such as BtmBlockBase have their own case. It is used only when the
                // actor's runtime type is exactly that base, or when the three-argument overload
                // is given its name.
                case "BtmBlockBase":
                    return BtmBlockBase.save((global::BtmBlockBase)_actor,(global::BtmBlockBase) _prefab);
                case "BtmBlockSplit":
                    return BtmBlockSplit.save((global::BtmBlockSplit)_actor,(global::BtmBlockSplit) _prefab);
                case "BtmBlockSubActor":
                    return BtmBlockSubActor.save((global::BtmBlockSubActor)_actor,(global::BtmBlockSubActor) _prefab);
                case "BtmBlockBigMama":
                    return BtmBlockBigMama.save((global::BtmBlockBigMama)_actor,(global::BtmBlockBigMama) _prefab);
                case "BtmBlockCanon":
                    return BtmBlockCanon.save((global::BtmBlockCanon)_actor,(global::BtmBlockCanon) _prefab);
                case "BtmBlockCollector":
                    return BtmBlockCollector.save((global::BtmBlockCollector)_actor,(global::BtmBlockCollector) _prefab);
                case "BtmBlockDoorBase":
                    return BtmBlockDoorBase.save((global::BtmBlockDoorBase)_actor, (global::BtmBlockDoorBase)_prefab);
                case "BtmBlockDoorItem":
                    return BtmBlockDoorItem.save((global::BtmBlockDoorItem)_actor, (global::BtmBlockDoorItem)_prefab);
                case "BtmBlockFan":
                    return BtmBlockFan.save((global::BtmBlockFan)_actor,(global::BtmBlockFan) _prefab);
                case "BtmBlockGhostSwitch":
                    return BtmBlockGhostSwitch.save((global::BtmBlockGhostSwitch)_actor,(global::BtmBlockGhostSwitch) _prefab);
                case "BtmBlockKey":
                    return BtmBlockKey.save((global::BtmBlockKey)_actor,(global::BtmBlockKey) _prefab);
                case "BtmBlockLaserBase":
                    return BtmBlockLaserBase.save((global::BtmBlockLaserBase)_actor,(global::BtmBlockLaserBase) _prefab);
                case "BtmBlockLaserMirror":
                    return BtmBlockLaserMirror.save((global::BtmBlockLaserMirror)_actor,(global::BtmBlockLaserMirror) _prefab);
                case "BtmBlockMagnet":
                    return BtmBlockMagnet.save((global::BtmBlockMagnet)_actor,(global::BtmBlockMagnet) _prefab);
                case "BtmBlockManualBreak":
                    return BtmBlockManualBreak.save((global::BtmBlockManualBreak)_actor, (global::BtmBlockManualBreak)_prefab);
                case "BtmBlockManualSwitch":
                    return BtmBlockManualSwitch.save((global::BtmBlockManualSwitch)_actor, (global::BtmBlockManualSwitch)_prefab);
                case "BtmBlockMemory":
                    return BtmBlockMemory.save((global::BtmBlockMemory)_actor,(global::BtmBlockMemory) _prefab);
                case "BtmBlockPipe":
                    return BtmBlockPipe.save((global::BtmBlockPipe)_actor,(global::BtmBlockPipe) _prefab);
                case "BtmBlockPipeEntrance":
                    return BtmBlockPipeEntrance.save((global::BtmBlockPipeEntrance)_actor,(global::BtmBlockPipeEntrance) _prefab);
                case "BtmBlockProximitySwitch":
                    return BtmBlockProximitySwitch.save((global::BtmBlockProximitySwitch)_actor,(global::BtmBlockProximitySwitch) _prefab);
                case "BtmBlockReceiver":
                    return BtmBlockReceiver.save((global::BtmBlockReceiver)_actor,(global::BtmBlockReceiver) _prefab);
                case "BtmBlockSlime":
                    return BtmBlockSlime.save((global::BtmBlockSlime)_actor,(global::BtmBlockSlime) _prefab);
                case "BtmBlockSlimeRecycler":
                    return BtmBlockSlimeRecycler.save((global::BtmBlockSlimeRecycler)_actor,(global::BtmBlockSlimeRecycler) _prefab);
                case "BtmBlockSwitch":
                    return BtmBlockSwitch.save((global::BtmBlockSwitch)_actor,(global::BtmBlockSwitch) _prefab);
                case "BtmBlockVoid":
                    return BtmBlockVoid.save((global::BtmBlockVoid)_actor,(global::BtmBlockVoid) _prefab);
                case "BtmBlockBattery":
                    return BtmBlockBattery.save((global::BtmBlockBattery)_actor,(global::BtmBlockBattery) _prefab);
                case "BtmBlockElectric":
                    return BtmBlockElectric.save((global::BtmBlockElectric)_actor,(global::BtmBlockElectric) _prefab);
                case "BtmBlockElectricAntenna":
                    return BtmBlockElectricAntenna.save((global::BtmBlockElectricAntenna)_actor,(global::BtmBlockElectricAntenna) _prefab);
                case "BtmBlockElectricLink":
                    return BtmBlockElectricLink.save((global::BtmBlockElectricLink)_actor,(global::BtmBlockElectricLink) _prefab);
                case "BtmBlockInventoryCleaner":
                    return BtmBlockInventoryCleaner.save((global::BtmBlockInventoryCleaner)_actor, (global::BtmBlockInventoryCleaner)_prefab);
                case "BlockSwitchObserver":
                    return BlockSwitchObserver.save((global::BlockSwitchObserver)_actor, (global::BlockSwitchObserver)_prefab);
                case "OrientedBlockWithSwitchElectricBase":
                    return OrientedBlockWithSwitchElectricBase.save((global::OrientedBlockWithSwitchElectricBase)_actor, (global::OrientedBlockWithSwitchElectricBase)_prefab);
                // Non-block actors follow the same pattern as blocks. There is no grouping by base
                // class; each class needs a case of its own.
                case "Character":
                    return Character.save((global::Character)_actor,(global::Character) _prefab);
                case "Psychobot":
                    return Psychobot.save((global::Psychobot)_actor,(global::Psychobot) _prefab);
                case "Slime":
                    return Slime.save((global::Slime)_actor,(global::Slime) _prefab);
                case "RejectArrow":
                    return RejectArrow.save((global::RejectArrow)_actor, (global::RejectArrow)_prefab);
                // Spawner actors are routed like any other actor, so their settings end up in the
                // same per-item actor JSON.
                case "ForegroundDecoratorSpawner":
                    return ForegroundDecoratorSpawner.save((global::ForegroundDecoratorSpawner)_actor, (global::ForegroundDecoratorSpawner)_prefab);
                case "ScreenBackgroundSpawner":
                    return ScreenBackgroundSpawner.save((global::ScreenBackgroundSpawner)_actor, (global::ScreenBackgroundSpawner)_prefab);
				case "ActorBaseRegister":
                    return ActorBaseRegister.save((global::ActorBaseRegister)_actor, (global::ActorBaseRegister)_prefab);
                case "BtmBlockTrigger":
                    return BtmBlockTrigger.save((global::BtmBlockTrigger)_actor,(global::BtmBlockTrigger) _prefab);
                case "InvisibleBlockBase":
                    return InvisibleBlockBase.save((global::InvisibleBlockBase)_actor,(global::InvisibleBlockBase) _prefab);
                case "PlayerSpawn":
                    return PlayerSpawn.save((global::PlayerSpawn)_actor,(global::PlayerSpawn) _prefab);
                case "Portal":
                    return Portal.save((global::Portal)_actor,(global::Portal) _prefab);
                case "PortalExit":
                    return PortalExit.save((global::PortalExit)_actor,(global::PortalExit) _prefab);
                
                // Reached for any unlisted name, and also for a null _actorType, since a switch on
                // a null string matches no case. The message carries the name so the unhandled
                // type can be found.
                default:
                    throw new System.Exception("unknown type " + _actorType);
            }
        }
		
		/// <summary>
		/// Mirrors the two-argument save: the runtime class name picks the case, with the same
		/// exact-name rule and the same exception for unlisted types.
		/// </summary>
		public static void load(ActorBase _actor, JsonObject _actorJson)
		{ load(_actor, _actor.GetType().Name, _actorJson); }
		
		/// <summary>
		/// Each case applies _actorJson through that type's static load. As in save, a name that
		/// does not match the actor's real type throws InvalidCastException before that type's load
		/// is called.
		/// </summary>
		public static void load(ActorBase _actor, string _actorType, JsonObject _actorJson)
		{
		    // No type name is read from _actorJson; the name comes from the actor or the caller.
		    // The actor must therefore be of the type whose save produced the JSON.
		    switch (_actorType)
            {
                case "BtmMoveTile":
                    BtmMoveTile.load((global::BtmMoveTile)_actor,_actorJson);
                    break;
                case "BtmBlockBase":
                    BtmBlockBase.load((global::BtmBlockBase)_actor,_actorJson);
                    break;
                case "BtmBlockSplit":
                    BtmBlockSplit.load((global::BtmBlockSplit)_actor,_actorJson);
                    break;
                case "BtmBlockSubActor":
                    BtmBlockSubActor.load((global::BtmBlockSubActor)_actor,_actorJson);
                    break;
                case "BtmBlockBigMama":
                    BtmBlockBigMama.load((global::BtmBlockBigMama)_actor,_actorJson);
                    break;
                case "BtmBlockCanon":
                    BtmBlockCanon.load((global::BtmBlockCanon)_actor,_actorJson);
                    break;
                case "BtmBlockCollector":
                    BtmBlockCollector.load((global::BtmBlockCollector)_actor,_actorJson);
                    break;
                case "BtmBlockDoorBase":
                    BtmBlockDoorBase.load((global::BtmBlockDoorBase)_actor, _actorJson);
                    break;
                case "BtmBlockDoorItem":
                    BtmBlockDoorItem.load((global::BtmBlockDoorItem)_actor, _actorJson);
                    break;
                case "BtmBlockFan":
                    BtmBlockFan.load((global::BtmBlockFan)_actor,_actorJson);
                    break;
                case "BtmBlockGhostSwitch":
                    BtmBlockGhostSwitch.load((global::BtmBlockGhostSwitch)_actor,_actorJson);
                    break;
                case "BtmBlockKey":
                    BtmBlockKey.load((global::BtmBlockKey)_actor,_actorJson);
                    break;
                case "BtmBlockLaserBase":
                    BtmBlockLaserBase.load((global::BtmBlockLaserBase)_actor,_actorJson);
                    break;
                case "BtmBlockLaserMirror":
                    BtmBlockLaserMirror.load((global::BtmBlockLaserMirror)_actor,_actorJson);
                    break;
                case "BtmBlockMagnet":
                    BtmBlockMagnet.load((global::BtmBlockMagnet)_actor,_actorJson);
                    break;
                case "BtmBlockManualBreak":
                    BtmBlockManualBreak.load((global::BtmBlockManualBreak)_actor, _actorJson);
                    break;
                case "BtmBlockManualSwitch":
                    BtmBlockManualSwitch.load((global::BtmBlockManualSwitch)_actor, _actorJson);
                    break;
                case "BtmBlockMemory":
                    BtmBlockMemory.load((global::BtmBlockMemory)_actor,_actorJson);
                    break;
                case "BtmBlockPipe":
                    BtmBlockPipe.load((global::BtmBlockPipe)_actor,_actorJson);
                    break;
                case "BtmBlockPipeEntrance":
                    BtmBlockPipeEntrance.load((global::BtmBlockPipeEntrance)_actor,_actorJson);
                    break;
                case "BtmBlockProximitySwitch":
                    BtmBlockProximitySwitch.load((global::BtmBlockProximitySwitch)_actor,_actorJson);
                    break;
                case "BtmBlockReceiver":
                    BtmBlockReceiver.load((global::BtmBlockReceiver)_actor,_actorJson);
                    break;
                case "BtmBlockSlime":
                    BtmBlockSlime.load((global::BtmBlockSlime)_actor,_actorJson);
                    break;
                case "BtmBlockSlimeRecycler":
                    BtmBlockSlimeRecycler.load((global::BtmBlockSlimeRecycler)_actor,_actorJson);
                    break;
                case "BtmBlockSwitch":
                    BtmBlockSwitch.load((global::BtmBlockSwitch)_actor,_actorJson);
                    break;
                case "BtmBlockVoid":
                    BtmBlockVoid.load((global::BtmBlockVoid)_actor,_actorJson);
                    break;
                case "BtmBlockBattery":
                    BtmBlockBattery.load((global::BtmBlockBattery)_actor,_actorJson);
                    break;
                case "BtmBlockElectric":
                    BtmBlockElectric.load((global::BtmBlockElectric)_actor,_actorJson);
                    break;
                case "BtmBlockElectricAntenna":
                    BtmBlockElectricAntenna.load((global::BtmBlockElectricAntenna)_actor,_actorJson);
                    break;
                case "BtmBlockElectricLink":
                    BtmBlockElectricLink.load((global::BtmBlockElectricLink)_actor,_actorJson);
                    break;
                case "BtmBlockInventoryCleaner":
                    BtmBlockInventoryCleaner.load((global::BtmBlockInventoryCleaner)_actor, _actorJson);
                    break;
                case "BlockSwitchObserver":
                    BlockSwitchObserver.load((global::BlockSwitchObserver)_actor, _actorJson);
                    break;
                case "OrientedBlockWithSwitchElectricBase":
                    OrientedBlockWithSwitchElectricBase.load((global::OrientedBlockWithSwitchElectricBase)_actor, _actorJson);
                    break;
                case "Character":
                    Character.load((global::Character)_actor,_actorJson);
                    break;
                case "Psychobot":
                    Psychobot.load((global::Psychobot)_actor,_actorJson);
                    break;
                // Slime and BtmBlockSlime are separate cases; only the exact class name decides
                // which one runs.
                case "Slime":
                    Slime.load((global::Slime)_actor,_actorJson);
                    break;
                case "RejectArrow":
                    RejectArrow.load((global::RejectArrow)_actor, _actorJson);
                    break;
                case "ForegroundDecoratorSpawner":
                    ForegroundDecoratorSpawner.load((global::ForegroundDecoratorSpawner)_actor, _actorJson);
                    break;
                case "ScreenBackgroundSpawner":
                    ScreenBackgroundSpawner.load((global::ScreenBackgroundSpawner)_actor, _actorJson);
                    break;
                case "ActorBaseRegister":
                    ActorBaseRegister.load((global::ActorBaseRegister)_actor, _actorJson);
                    break;
                case "BtmBlockTrigger":
                    BtmBlockTrigger.load((global::BtmBlockTrigger)_actor,_actorJson);
                    break;
                case "InvisibleBlockBase":
                    InvisibleBlockBase.load((global::InvisibleBlockBase)_actor,_actorJson);
                    break;
                case "PlayerSpawn":
                    PlayerSpawn.load((global::PlayerSpawn)_actor,_actorJson);
                    break;
                case "Portal":
                    Portal.load((global::Portal)_actor,_actorJson);
                    break;
                case "PortalExit":
                    PortalExit.load((global::PortalExit)_actor,_actorJson);
                    break;
                
                // Same failure as save for unlisted or null names; that type's load is never
                // reached, so nothing is applied to the actor.
                default:
                    throw new System.Exception("unknown type " + _actorType);
            }
        }
    }
}
