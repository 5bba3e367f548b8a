// Inspector hint: the field can be edited only while the bool member named propertyName is false.
public class DependsOnNotAttribute : DependsOnAttribute
{
	/// <summary>
	/// Passes inverted as true through the protected base constructor, the only way to set it.
	/// </summary>
	public DependsOnNotAttribute(string _propertyName) : base(_propertyName, true) {}
}
