/*
 * Packs character icons into one square atlas texture so every icon can use one material.
 * SetCharaTexture finds or assigns an atlas slot for a character id, draws the masked image into
 * any newly taken slot, and rewrites the character mesh's UVs to point at that slot.
 * GetSharedMaterial creates the atlas on first use and binds it to the shared material. Slots are
 * handed out round-robin, so once all are used the oldest is overwritten and its id is dropped
 * from the lookup.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キャラアイコンの管理
/// キャラ画像をマスクで切り抜いて1枚のテクスチャに並べ、全アイコンが同じマテリアルで描けるようにする
/// </summary>
public class CharaIconManager : Singleton<CharaIconManager>
{
	/// <summary>
	/// Marks a slot that is empty or was drawn for a negative id, neither of which is ever looked
	/// up again.
	/// </summary>
	private const int NO_CHARA = int.MinValue;

	[SerializeField]
	private Material m_SharedMaterial;		// アイコン共通のマテリアル（無ければ作る）
	[SerializeField]
	private int m_IconSize = 128;			// アイコン1枚の大きさ（ピクセル）
	[SerializeField]
	private int m_IconColumns = 8;			// 縦横に並べる数

	private Texture2D m_IconTexture;
	private Dictionary<int, int> m_SlotTable = new Dictionary<int, int>();	// キャラID → 枠番号
	private int[] m_SlotCharaIds;		// 枠番号 → キャラID
	private int m_NextSlot;				// 次に使う枠（一周したら古い順に上書き）

	/// <summary>アイコンの描画に共通マテリアルを使わせる</summary>
	public void SetSharedMaterial(MeshRenderer renderer)
	{
		if (renderer == null)
		{
			return;
		}
		renderer.sharedMaterial = GetSharedMaterial();
	}

	/// <summary>
	/// キャラ画像をテクスチャに描き、キャラのメッシュがその枠を指すようにする
	/// 同じキャラID（0以上）は描いた枠を使い回す
	/// 枠（フレーム）は自前のスプライトで描くので触らない
	/// </summary>
	public void SetCharaTexture(int charaId, Texture2D chara, Texture2D mask, MeshFilter charaMesh, MeshFilter frameMesh1, MeshFilter frameMesh2)
	{
		// Called for its side effect: the atlas and slot arrays have to exist before a slot is
		// chosen.
		GetSharedMaterial();

		int slot;
		// Negative ids always take a fresh slot and redraw, while a known non-negative id reuses
		// its slot without redrawing. With 8 columns there are 64 slots, so the 65th newly drawn
		// icon overwrites slot 0.
		if (charaId < 0 || !m_SlotTable.TryGetValue(charaId, out slot))
		{
			slot = m_NextSlot;
			m_NextSlot = (m_NextSlot + 1) % m_SlotCharaIds.Length;
			// The previous owner's id is removed from the table so it can't map to another
			// character's pixels.
			if (m_SlotCharaIds[slot] != NO_CHARA)
			{
				m_SlotTable.Remove(m_SlotCharaIds[slot]);
			}
			m_SlotCharaIds[slot] = (charaId < 0) ? NO_CHARA : charaId;
			if (charaId >= 0)
			{
				m_SlotTable[charaId] = slot;
			}
			DrawIcon(slot, chara, mask);
		}

		SetMeshUV(charaMesh, GetSlotRect(slot));
	}

	private Material GetSharedMaterial()
	{
		if (m_IconTexture == null)
		{
			int size = m_IconSize * m_IconColumns;
			// With the defaults of 128 and 8, the atlas is 1024×1024 pixels holding 64 slots.
			m_IconTexture = new Texture2D(size, size, TextureFormat.RGBA32, false);
			m_IconTexture.wrapMode = TextureWrapMode.Clamp;
			m_SlotCharaIds = new int[m_IconColumns * m_IconColumns];
			for (int i = 0; i < m_SlotCharaIds.Length; i++)
			{
				m_SlotCharaIds[i] = NO_CHARA;
			}
			m_SlotTable.Clear();
			m_NextSlot = 0;
			if (m_SharedMaterial == null)
			{
				m_SharedMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
			}
			m_SharedMaterial.mainTexture = m_IconTexture;
		}
		return m_SharedMaterial;
	}

	/// <summary>枠のテクスチャ上の範囲（UV）</summary>
	private Rect GetSlotRect(int slot)
	{
		float unit = 1f / m_IconColumns;
		// Slots run left to right, then upward in UV space. With 8 columns, slot 9 is column 1,
		// row 1, so its rect starts at (0.125, 0.125) with size 0.125.
		return new Rect((slot % m_IconColumns) * unit, (slot / m_IconColumns) * unit, unit, unit);
	}

	/// <summary>キャラ画像をマスクのアルファで切り抜いて枠に描く</summary>
	private void DrawIcon(int slot, Texture2D chara, Texture2D mask)
	{
		int baseX = (slot % m_IconColumns) * m_IconSize;
		int baseY = (slot / m_IconColumns) * m_IconSize;
		for (int y = 0; y < m_IconSize; y++)
		{
			// Each atlas pixel samples the source at its own centre scaled to the source size, so
			// images of any size are point-resampled to m_IconSize. The mask's alpha then
			// multiplies the image's alpha.
			float v = (y + 0.5f) / m_IconSize;
			for (int x = 0; x < m_IconSize; x++)
			{
				float u = (x + 0.5f) / m_IconSize;
				Color color = chara.GetPixel((int)(u * chara.width), (int)(v * chara.height));
				color.a *= mask.GetPixel((int)(u * mask.width), (int)(v * mask.height)).a;
				m_IconTexture.SetPixel(baseX + x, baseY + y, color);
			}
		}
		// Apply uploads the whole atlas after every drawn icon.
		m_IconTexture.Apply();
	}

	/// <summary>メッシュの頂点の位置に合わせて、UVを枠の範囲に割り当てる</summary>
	private void SetMeshUV(MeshFilter meshFilter, Rect uvRect)
	{
		if (meshFilter == null)
		{
			return;
		}
		// Reading meshFilter.mesh gives this filter its own mesh instance, so other users of the
		// shared mesh keep their UVs.
		Mesh mesh = meshFilter.mesh;
		Vector3[] vertices = mesh.vertices;
		Bounds bounds = mesh.bounds;
		Vector3 size = bounds.size;
		Vector2[] uv = new Vector2[vertices.Length];
		for (int i = 0; i < vertices.Length; i++)
		{
			// Each vertex's x and y position within the mesh bounds is mapped linearly into the
			// slot rect. An axis with zero size maps to 0 instead of dividing by zero.
			float u = (size.x > 0f) ? (vertices[i].x - bounds.min.x) / size.x : 0f;
			float v = (size.y > 0f) ? (vertices[i].y - bounds.min.y) / size.y : 0f;
			uv[i] = new Vector2(uvRect.x + u * uvRect.width, uvRect.y + v * uvRect.height);
		}
		mesh.uv = uv;
	}
}
