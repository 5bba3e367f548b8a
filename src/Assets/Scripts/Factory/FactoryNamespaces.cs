// Namespaces that the level serializers (Factory.Data.*) name in their using lines without using a type of them.
namespace Factory.Addons {}
namespace Factory.Blocks {}
namespace Factory.Model {}
namespace Factory.Scenes.LeFort {}
namespace TMD {}
namespace InternalRealtimeCSG {}

namespace Factory.Inputs
{
	// named by the serializers' alias `using eKeys = Factory.Inputs.Keys;` (no key is read or written)
	public enum Keys {}
}
