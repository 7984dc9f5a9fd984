/*
 * Keeps the deck-edit grid's block components in one list per card size, and marks which blocks
 * can take a dragged card. Initialize must run first. It fills the lists from the children of
 * GridRectTr and SupportGridRectTr, and it builds the offset table that the other methods read.
 * The remaining methods switch colliders or components on for one size only, paint focus sprites
 * based on whether DeckManager reports cells as occupied, and find the blocks that hold a given
 * card by its serial. Clear removes every placement and then asks DeckManager to recalculate once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Jalvabex.DeckEdit
{
public class DeckEditBlockManager : MonoBehaviour
{
	
	// 各カードのブロック
	private Dictionary<DeckEditCard.CardSize, List<DeckEditBlock>> blockDic;
	public List<GameObject> CollisionList;
	public RectTransform GridRectTr;
	public Sprite[] FocusSprites;
	/// <summary>
	/// Offsets from a block's Index to every cell a card of that size covers, with rows 6 indices
	/// apart. For example, _2_3 covers 0,1 / 6,7 / 12,13, which is two columns by three rows.
	/// </summary>
	public Dictionary<DeckEditCard.CardSize, int[]> VehicleBlockIncrementalDic;
	public DeckEditBlock SelectedBlock;
	public RectTransform SupportGridRectTr;
	
	public void Initialize()
	{
		blockDic = new Dictionary<DeckEditCard.CardSize, List<DeckEditBlock>>();
		InitializeBlockDic();
		InitializeVehicleBlockIncremental();
		
		CollisionList = new List<GameObject>();
		
		SelectedBlock = null;
	}
	
	private void InitializeBlockDic()
	{
		// Casting the loop counter back to CardSize assumes the enum values run 0..n-1 with no
		// gaps.
		for (int i = 0; i < Enum.GetNames(typeof(DeckEditCard.CardSize)).Length; i++)
		{
			// Support blocks are skipped here because they live under SupportGridRectTr rather
			// than GridRectTr, and they are added after this loop.
			if (i == (int)DeckEditCard.CardSize._Support)
			{
				continue;
			}

			blockDic.Add((DeckEditCard.CardSize)i, new List<DeckEditBlock>());
			// Each size's blocks are the children of a transform named "Block" plus the text from
			// GetBlockParentPath, for example "Block2_2".
			Transform blocksRoot = GridRectTr.FindChild("Block" + GetBlockParentPath((DeckEditCard.CardSize)i)).transform;
			for(int j = 0; j < blocksRoot.childCount; j++)
			{
				blockDic[(DeckEditCard.CardSize)i].Add(blocksRoot.GetChild(j).GetComponent<DeckEditBlock>());
				
				// 全生成後であるため自身のインデックスはわかるため初期化しておく
				blocksRoot.GetChild(j).GetComponent<DeckEditBlock>().Initialize();
			}
		}

		blockDic.Add (DeckEditCard.CardSize._Support, new List<DeckEditBlock>());
		for(int j = 0; j < SupportGridRectTr.childCount; j++)
		{
			blockDic[DeckEditCard.CardSize._Support].Add(SupportGridRectTr.GetChild(j).GetComponent<DeckEditBlock>());
			
			// 全生成後であるため自身のインデックスはわかるため初期化しておく
			SupportGridRectTr.GetChild(j).GetComponent<DeckEditBlock>().Initialize();
		}
	}
	
	private void InitializeVehicleBlockIncremental()
	{
		VehicleBlockIncrementalDic = new Dictionary<DeckEditCard.CardSize, int[]>();
		VehicleBlockIncrementalDic.Add(DeckEditCard.CardSize._1_1, new int[]{0});
		VehicleBlockIncrementalDic.Add(DeckEditCard.CardSize._1_2, new int[]{0, 6});
		VehicleBlockIncrementalDic.Add(DeckEditCard.CardSize._2_1, new int[]{0, 1});
		VehicleBlockIncrementalDic.Add(DeckEditCard.CardSize._2_2, new int[]{0, 1, 6, 7});
		VehicleBlockIncrementalDic.Add(DeckEditCard.CardSize._2_3, new int[]{0, 1, 6, 7, 12, 13});
		VehicleBlockIncrementalDic.Add(DeckEditCard.CardSize._3_2, new int[]{0, 1, 2, 6, 7, 8});
		VehicleBlockIncrementalDic.Add(DeckEditCard.CardSize._Support, new int[]{0});
	}

	public List<DeckEditBlock> GetBlockListBySize(DeckEditCard.CardSize size)
	{
		return blockDic[size];
	}

	public DeckEditBlock GetBlock(DeckEditCard.CardSize size, int index)
	{
		// Indices of 0 or below return null without a search, so valid block indices start at 1.
		if (index <= 0)
		{
			return null;
		}
		return blockDic[size].Find(b => b.Index == index);
	}

	// カードに配置されてるブロック配列取得
	public List<DeckEditBlock> GetPlacedBlock(DeckEditCard card)
	{
		DeckEditCard.CardSize size = card.Size;

		// In support mode every card looks up the support blocks, whatever its own size.
		if (DeckEditManager.Instance.Params.SupportDeckEditMode)
			size = DeckEditCard.CardSize._Support;
		
		List<DeckEditBlock> blockList = GetBlockListBySize(size); // (*1)
		
		// (*1)との共通項がそのままカードに配置されてるブロック配列
		return blockList.FindAll(b => b.EditCard != null && b.EditCard.Serial == card.Serial);
	}
	
	/// <summary>
	/// Every block in every size is switched off first, so at most one size's colliders stay
	/// enabled. When flag is false, all of them stay off.
	/// </summary>
	public void SetCollisionBySize(DeckEditCard.CardSize size, bool flag)
	{
		// コリジョンのオン・オフの前に全コリジョンオフ
		foreach(KeyValuePair<DeckEditCard.CardSize, List<DeckEditBlock>> pair in blockDic)
		{
			foreach(DeckEditBlock b in pair.Value)
			{
				b.Collider.enabled = false;
			}
		}
		
		if (!flag)
		{
			return;
		}
		
		foreach(DeckEditBlock b in blockDic[size])
		{
			b.Collider.enabled = flag;
		}
	}
	
	// カードドラッグ開始時呼ばれる
	public void SetBlockBySize(DeckEditCard.CardSize size, bool flag)
	{
		// コリジョンのオン・オフの前に全コリジョンオフ
		foreach(KeyValuePair<DeckEditCard.CardSize, List<DeckEditBlock>> pair in blockDic)
		{
			foreach(DeckEditBlock b in pair.Value)
			{
				b.enabled = false;
			}
		}
		
		if (!flag)
		{
			return;
		}
		
		foreach(DeckEditBlock b in blockDic[size])
		{
			b.enabled = flag;
		}
	}

	public void SetBlockAll(bool flag)
	{
		foreach(KeyValuePair<DeckEditCard.CardSize, List<DeckEditBlock>> pair in blockDic)
		{
			foreach(DeckEditBlock b in pair.Value)
			{
				b.enabled = flag;
			}
		}
	}
	
	public void ClearFocusBlock ()
	{
		// With flag false, UpdateFocusBlock only sets null focus, so this clears focus on all
		// sizes, including _Support.
		for(int i = 0; i < Enum.GetNames(typeof(DeckEditCard.CardSize)).Length; i++)
		{
			UpdateFocusBlock((DeckEditCard.CardSize)i, false, string.Empty);
		}
	}
	
	public void UpdateFocusBlock(DeckEditCard.CardSize size, bool flag, string tapText)
	{
		// 何もブロックが空いてない場合はフォーカスイメージを切り替える
		bool isEmpty = false;
		
		int i = 1;
		foreach(DeckEditBlock b in blockDic[size])
		{
			if (flag)
			{
				// A deck cell counts as occupied when its SrcBlockIndex is anything other than -1.
				DeckEditDeck deckBlock = DeckEditManager.Instance.DeckManager.GetDeckBlock(b.Index);
				
				// 変数isEmptyの初期値は無くて、表示してから変更するようにする
				b.SetFocus(FocusSprites[1], tapText, true);
				b.FocusImage.enabled = true;

				// 車両時と艦船で別で判定
				if (size != 0 && size != DeckEditCard.CardSize._Support)
				{
					// 現状どのサイズでも適用
					int[] incrementalIndices = VehicleBlockIncrementalDic[size];
					// Sizes other than the first enum value and _Support check the block's own
					// cell plus each offset, and stop at the first occupied one. For example, a
					// _2_2 block with Index 8 checks deck cells 8, 9, 14 and 15.
					for(int p = 0; p < incrementalIndices.Length && !isEmpty; p++)
					{
						DeckEditDeck deckBlockIncremental = DeckEditManager.Instance.DeckManager.GetDeckBlock(b.Index + incrementalIndices[p]);
						if (deckBlockIncremental.SrcBlockIndex != -1)
						{
							isEmpty = true;
						}
					}
				}
				else
				{
					// 艦船・補給艦はブロック1つなので、有効じゃ無い場合は飛ばす
					if (!deckBlock.SrcBlockIndex.Equals(-1))
					{
						isEmpty = true;
					}
				}

				// フォーカスイメージチェンジ
				if (isEmpty)
				{
					// Occupied areas show FocusSprites[0], or FocusSprites[2] with the "Show"
					// animation if the block holds the selected card. The flag is reset so that
					// the next block starts unmarked.
					b.SetFocus(FocusSprites[0], string.Empty, true);
					
					// 選択カード
					if (b.EditCard == DeckEditManager.Instance.CardManager.SelectedCard)
					{
						b.SetFocus(FocusSprites[2], string.Empty, true);
						b.FocusAnim.Play("Show");
					}

					isEmpty = false;
				}
			}
			else
			{
				b.SetFocus(null, string.Empty, true);
			}

			i++;
		}
	}
	
	// 総計スタック数
	public int SumDeckStackNum()
	{
		int result = 0;
		// Only _1_1 blocks are summed, so stack counts stored on blocks of other sizes are not
		// included.
		List<DeckEditBlock> _1_1Blocks = GetBlockListBySize(DeckEditCard.CardSize._1_1);
		foreach(DeckEditBlock b in _1_1Blocks)
		{
			result += b.StackNum;
		}
		
		return result;
	}
	
	public static string GetBlockParentPath(DeckEditCard.CardSize size)
	{
		// _Support, and any value without a case, returns an empty string.
		string path = string.Empty;
		
		switch(size)
		{
		case DeckEditCard.CardSize._1_1:
			path += "1_1";
			break;
		case DeckEditCard.CardSize._1_2:
			path += "1_2";
			break;
		case DeckEditCard.CardSize._2_1:
			path += "2_1";
			break;
		case DeckEditCard.CardSize._2_2:
			path += "2_2";
			break;
		case DeckEditCard.CardSize._2_3:
			path += "2_3";
			break;
		case DeckEditCard.CardSize._3_2:
			path += "3_2";
			break;
		}
		
		return path;
	}
	
	// 全解除
	public void Clear()
	{
		foreach(KeyValuePair<DeckEditCard.CardSize, List<DeckEditBlock>> pair in blockDic)
		{
			foreach(DeckEditBlock block in pair.Value)
			{
				// 配置解除
				block.RemoveCardProcess(true);
			}
		}

		// The recalculation runs once, after all blocks are emptied. Support mode uses
		// CalcRaceStrength and the other mode uses Calc.
		if (DeckEditManager.Instance.Params.SupportDeckEditMode)
			DeckEditManager.Instance.DeckManager.CalcRaceStrength();
		else
			DeckEditManager.Instance.DeckManager.Calc();
	}
}

}
