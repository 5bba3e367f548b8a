// An object whose state BtmRewind records every frame (Save) and brings back on undo (PreLoad, Load).
public interface IArchivable
{
	bool useArchive { get; }
	System.Type archiveType { get; }
	int sizeOf { get; }

	/// <summary>
	/// The returned object is what Load later receives as _frame.
	/// </summary>
	object Save();
	void PreLoad();
	void Load(object _frame);
	void Pause();
	void Unpause();
}
