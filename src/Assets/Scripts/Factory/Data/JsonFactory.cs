/*
 * Holds a level as a tree of plain serializable records (Level, then Screen, then Layer, then
 * Item) and converts it to and from Boomlagoon JSON objects. Writing starts at Level.toJson, which
 * calls toJson on each screen; each screen does the same for its layers, and each layer for its
 * items. Reading runs the same descent through readFrom, building fresh lists of new child
 * objects. An Item keeps its actor's own settings as an opaque JSON object produced and consumed
 * by TypeFactory, so the tree itself stores only the palette id and grid position. The two
 * attribute classes at the end carry only flags and their defaults.
 */
using Boomlagoon.Json;
using System;
using System.Collections.Generic;

namespace Factory.Data
{
    [Serializable]
    public class Level
    {
        public int screenw;
        public int screenh;
        public int voidw;
        public int voidh;
        
        public BtmBlockPalette.PaletteSlot groundSkin;
        public int subGroundSkin;
        public int editScrLi;
        public int editScrCo;
        public int inventorySize;
        /// <summary>
        /// The -1 survives loading a level that has no movePar key, because readFrom only
        /// overwrites this field when the key is present.
        /// </summary>
        public int movePar = -1;
        public List<Screen> screens;

        public Level()
        { }

        /// <summary>
        /// The screens list must be non-null before saving, and likewise the layers and items lists
        /// further down. A foreach over a null list throws instead of writing an empty array.
        /// </summary>
        public JsonObject toJson()
        {
            JsonObject json = new JsonObject();
            json.Add("screenw", screenw);
            json.Add("screenh", screenh);
            json.Add("voidw", voidw);
            json.Add("voidh", voidh);
            json.Add("groundSkin", groundSkin);
            json.Add("subGroundSkin", subGroundSkin);
            json.Add("editScrLi", editScrLi);
            json.Add("editScrCo", editScrCo);
            json.Add("inventorySize", inventorySize);
            json.Add("movePar", movePar);

            JsonArray screenArray = new JsonArray();
            foreach (var screen in screens)
            {
                screenArray.Add(screen.toJson());
            }
            json.Add("screens", screenArray);

            return json;
        }

        /// <summary>
        /// Every key except subGroundSkin and movePar is read without a presence check. A missing
        /// optional key leaves the field's current value in place (0 and -1 on a fresh Level)
        /// rather than resetting it.
        /// </summary>
        public void readFrom(JsonObject _json)
        {
            screenw = _json.GetInt("screenw");
            screenh = _json.GetInt("screenh");
            voidh = _json.GetInt("voidh");
            voidw = _json.GetInt("voidw");
            // The stored integer is cast straight to the enum, so a number with no PaletteSlot
            // member is kept as an undefined enum value instead of failing.
            groundSkin = (BtmBlockPalette.PaletteSlot) _json.GetInt("groundSkin");
            if (_json.ContainsKey("subGroundSkin"))
            {
                subGroundSkin = _json.GetInt("subGroundSkin");
            }
            editScrLi = _json.GetInt("editScrLi");
            editScrCo = _json.GetInt("editScrCo");
            inventorySize = _json.GetInt("inventorySize");
            if (_json.ContainsKey("movePar"))
            {
                movePar = _json.GetInt("movePar");
            }

            JsonArray array = _json.GetArray("screens");
            // The list is replaced, not appended to, so reading into a Level that already held
            // screens discards them. Capacity is preset from the array length.
            screens = new List<Screen>(array.Length);
            foreach (JsonValue value in array)
            {
                Screen screen = new Screen();
                screens.Add(screen);
                // Each child is added before its own readFrom runs, so list order always matches
                // the JSON array order.
                screen.readFrom(value.Object);
            }
        }
    }

    [Serializable]
    public class Screen
    {
        public int li;
        public int co;

        public List<Layer> layers;

        public Screen()
        { }

        public JsonObject toJson()
        {
            JsonObject json = new JsonObject();
            json.Add("li",li);
            json.Add("co",co);

            JsonArray layerArray = new JsonArray();
            foreach (var layer in layers)
            {
                layerArray.Add(layer.toJson());
            }
            json.Add("layers", layerArray);

            return json;
        }

        public void readFrom(JsonObject _json)
        {
            li = _json.GetInt("li");
            co = _json.GetInt("co");

            JsonArray array = _json.GetArray("layers");
            layers = new List<Layer>(array.Length);
            foreach (JsonValue value in array)
            {
                Layer layer = new Layer();
                layers.Add(layer);
                layer.readFrom(value.Object);
            }
        }
    }

    [Serializable]
    public class Layer
    {
        public BtmLayer.eBtmLayerType id;

        public List<Item> items;

        public Layer()
        { }

        public JsonObject toJson()
        {
            JsonObject json = new JsonObject();
            json.Add("id", id);

            JsonArray itemArray = new JsonArray();
            foreach (var item in items)
            {
                itemArray.Add(item.toJson());
            }
            json.Add("items", itemArray);

            return json;
        }

        public void readFrom(JsonObject _json)
        {
            id = (BtmLayer.eBtmLayerType)_json.GetInt("id");

            JsonArray array = _json.GetArray("items");
            items = new List<Item>(array.Length);
            foreach (JsonValue value in array)
            {
                Item item= new Item();
                items.Add(item);
                item.readFrom(value.Object);
            }
        }
    }

    [Serializable]
    public class Item
    {
        public BtmBlockPalette.PaletteSlot id;
        public int li;
        public int co;
        public JsonObject actorJson;

		public Item()
		{}
		
        /// <summary>
        /// li and co are the actor's GlobalLiID and GlobalCoID shifted by the offsets; for example,
        /// GlobalLiID 3 with _liOffset -2 gives li 1. The actor's parameters are captured here
        /// through TypeFactory.save with its prefab, not later at toJson time.
        /// </summary>
        public Item(ActorBase _actor,int _liOffset, int _coOffset)
        {
            id = (BtmBlockPalette.PaletteSlot)_actor.ID;
            li = _actor.GlobalLiID + _liOffset;
            co = _actor.GlobalCoID + _coOffset;
            actorJson = TypeFactory.save(_actor, _actor.Prefab);
        }

        public JsonObject toJson()
        {
            JsonObject json = new JsonObject();
            json.Add("id", id);
            json.Add("li", li);
            json.Add("co", co);
            json.Add("actor", actorJson);
            return json;
        }

        public void readFrom(JsonObject _json)
        {
            this.id = (BtmBlockPalette.PaletteSlot)_json.GetInt("id");
            this.li = _json.GetInt("li");
            this.co = _json.GetInt("co");

            // The actor object is kept as read and is applied to an actor only later, through
            // load.
            actorJson = _json.GetObject("actor");
        }

        /// <summary>
        /// Pushes the stored JSON into an existing actor, then calls OnParamLoaded so that hook
        /// runs after all parameters are set. TypeFactory picks the loader from the actor's runtime
        /// class name, so the actor must be of a type it lists.
        /// </summary>
        public void load(ActorBase _actor)
        {
            TypeFactory.load(_actor,actorJson);
            _actor.OnParamLoaded();
        }
    }
}

/// <summary>
/// Can be placed only on properties, at most once each, and is not inherited by overriding
/// properties.
/// </summary>
[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
public sealed class NonSerializedPropertyAttribute : Attribute
{ }

/// <summary>
/// Having no AttributeUsage of its own, it takes the defaults: any target, at most once, inherited.
/// Each flag starts at the value below, so a usage only needs to set the ones it changes.
/// </summary>
public sealed class JsonFactoryAttribute : Attribute
{
    public bool generate = true;
    public bool isStatic = false;
    public bool ignoreInheritedMembers = false;

    public bool serializeFields = true;
    public bool serializeProperties = true;
}
