// A fixed-size ring of items (the rewind's key frames): index i lands on slot i modulo the capacity,
// so once full the oldest items are written over.
public class CircularList<T>
{
	private T[] m_items;
	private int m_count = 0;

	public CircularList(int _capacity)
	{
		m_items = new T[_capacity];
	}

	public T this[int _index]
	{
		get { return m_items[_index % m_items.Length]; }
	}

	public void add(T _item)
	{
		m_items[m_count % m_items.Length] = _item;
		m_count++;
	}

	// forgets the items from index _count on: the next add writes at _count
	public void truncate(int _count)
	{
		if (_count < m_count)
			m_count = _count;
	}
}
