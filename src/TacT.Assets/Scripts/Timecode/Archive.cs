/// <summary>
/// Keeps snapshots of one IArchivable target: save() captures a pending state, saveKeyFrame()
/// pushes it into a circular list sized by the constructor, load restores by index, and a retry
/// snapshot sits outside the list.
/// </summary>
public class Archive
{
	public IArchivable target;

	CircularList<object> frames;

	object lastSavedFrame;
	object frameRetry;

	public Archive(int _capacity) {
		this.frames = new CircularList<object>(_capacity);
	}

	public void save() {
		lastSavedFrame = target.Save();
	}

	public void saveKeyFrame() {
		frames.add(lastSavedFrame);
	}

	public void load(int _frame) {
		target.Load(frames[_frame]);
	}

	public void loadKeyFrame(int _keyFrame) {
		target.Load(frames[_keyFrame]);
	}

	public void truncate(int _frame) {
		frames.truncate(_frame);
	}

	public void saveRetry() {
		frameRetry = target.Save();
	}

	public void loadRetry() {
		target.Load(frameRetry);
	}
}
