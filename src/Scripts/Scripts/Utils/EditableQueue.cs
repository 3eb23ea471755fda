using System.Collections.Generic;

/// <summary>
/// インデックスでも触れるキュー。
/// データ件数の管理が静的になるとき用。
/// </summary>
public class EditableQueue<T>
{

	/// <summary>
	/// コンテナ
	/// </summary>
	private List<T> queue;

	/// <summary>
	/// キャパ指定と共に生成
	/// </summary>
	/// <param name="capacity"></param>
	public EditableQueue(int capacity)
	{
		queue = new List<T>(capacity);
	}

	/// <summary>
	/// デフォルトコンストラクタ
	/// </summary>
	public EditableQueue()
	{
		queue = new List<T>();
	}

	/// <summary>
	/// 要素数取得
	/// </summary>
	public int Count
	{
		get
		{
			return queue.Count;
		}
	}

	/// <summary>
	/// クリア
	/// </summary>
	public void Clear()
	{
		queue.Clear();
	}

	/// <summary>
	/// キューに積む
	/// </summary>
	public void Enqueue(T item)
	{
		queue.Add(item);
	}

	/// <summary>
	/// キューから降ろす
	/// </summary>
	/// <returns></returns>
	public T Dequeue()
	{
		// On an empty queue, the List indexer throws ArgumentOutOfRangeException (Peek too).
		// RemoveAt(0) shifts every remaining element, so Dequeue is O(n).
		var first = queue[0];
		queue.RemoveAt(0);

		return first;
	}

	/// <summary>
	/// 先頭の要素を取り出さずに参照する
	/// </summary>
	/// <returns></returns>
	public T Peek()
	{
		return queue[0];
	}

	/// <summary>
	/// インデックス指定で除去
	/// </summary>
	/// <param name="index"></param>
	public void RemoveAt(int index)
	{
		queue.RemoveAt(index);
	}

	/// <summary>
	/// Index 0 is the head that Dequeue returns next; the last index is the latest Enqueue.
	/// </summary>
	public T this[int i]
	{
		get
		{
			return queue[i];
		}
		set
		{
			queue[i] = value;
		}
	}
}
