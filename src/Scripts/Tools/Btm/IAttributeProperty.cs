// What the editor's property panel (BtmEditorDataAttributeTemplateHelper) reads on an editor attribute.
public interface IAttributeProperty
{
	string FriendlyEditor { get; }
	string Desc { get; }
	bool Visible { get; }
}
