using System.Collections;
using System.Collections.Generic;

// Cells by line (li) and column (co). The screens of a level and the actors of a grid layer are kept in one.
// An element can be registered in several cells (a merged void covers the whole border of its screen).
public class BtmGrid<T> : IEnumerable<T> where T : class
{
    protected T[,] m_cells;

    public int LineCount { get { return m_cells.GetLength(0); } }
    public int ColumnCount { get { return m_cells.GetLength(1); } }

    public BtmGrid(int _lineCount, int _columnCount)
    {
        m_cells = new T[_lineCount, _columnCount];
    }

    public T GetElemAt(int _li, int _co)
    {
        return m_cells[_li, _co];
    }

    public T GetElemAtSafe(int _li, int _co)
    {
        if (_li < 0 || _co < 0 || _li >= LineCount || _co >= ColumnCount)
            return null;
        return m_cells[_li, _co];
    }

    public void SetElemAt(T _elem, int _li, int _co)
    {
        m_cells[_li, _co] = _elem;
    }

    public void Register(T _elem, int _li, int _co)
    {
        m_cells[_li, _co] = _elem;
    }

    // Only frees the cell if it still holds this element: an other one may have been registered there since.
    public void Unregister(T _elem, int _li, int _co)
    {
        if (m_cells[_li, _co] == _elem)
            m_cells[_li, _co] = null;
    }

    // Frees every cell holding the element.
    public void UnregisterBruteForce(T _elem)
    {
        for (int i = 0, iMax = LineCount; i < iMax; i++)
        {
            for (int j = 0, jMax = ColumnCount; j < jMax; j++)
            {
                if (m_cells[i, j] == _elem)
                    m_cells[i, j] = null;
            }
        }
    }

    // Moves every element by _shiftLi lines and _shiftCo columns; the ones shifted out of the grid are dropped.
    public void ShiftElem(int _shiftLi, int _shiftCo)
    {
        T[,] shifted = new T[LineCount, ColumnCount];
        for (int i = 0, iMax = LineCount; i < iMax; i++)
        {
            for (int j = 0, jMax = ColumnCount; j < jMax; j++)
            {
                int li = i + _shiftLi;
                int co = j + _shiftCo;
                if (li >= 0 && co >= 0 && li < iMax && co < jMax)
                    shifted[li, co] = m_cells[i, j];
            }
        }
        m_cells = shifted;
    }

    // The elements of the filled cells, line by line.
    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0, iMax = LineCount; i < iMax; i++)
        {
            for (int j = 0, jMax = ColumnCount; j < jMax; j++)
            {
                if (m_cells[i, j] != null)
                    yield return m_cells[i, j];
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
