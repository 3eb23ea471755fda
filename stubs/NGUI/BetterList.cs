// A stand-in for the NGUI UI library (not NGUI itself): BetterList, NGUI's growable list with a public size.
public class BetterList<T>
{
	public T[] buffer;
	public int size;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public void Add(T item)
	{
		if (buffer == null) buffer = new T[8];
		else if (size == buffer.Length) System.Array.Resize(ref buffer, size * 2);
		buffer[size++] = item;
	}

	internal void RemoveLast()
	{
		if (size > 0) buffer[--size] = default(T);
	}
}
