// Inspector hint: the field is shown only while the bool member named propertyName is false.
public class VisibleOnNotAttribute : VisibleOnAttribute
{
	/// <summary>
	/// Shorthand for the base constructor with inverted set to true.
	/// </summary>
	public VisibleOnNotAttribute(string _propertyName) : base(_propertyName, true) {}
}
