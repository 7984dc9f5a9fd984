/*
 * Places a lines-by-rows grid of bomb transforms over the stage anchors for the character that
 * fires it, mirrored for any owner other than the player, and deactivates itself after timeLife
 * seconds. Awake caches the grid, Activate stores the owner and repositions, and Update times the
 * shell and passes it to the shared Deactivate delegate.
 */
using UnityEngine;

namespace Jalvabex.Quest.Weapon
{
	public class WeaponVehicleBombMissileShell : WeaponVehicleBombShell
	{
		#region non-static inspector
		[SerializeField]
		/// <summary>　ボムの親のTransform </summary>
		private Transform bombParent;

		[SerializeField]
		/// <summary>　単位時間 </summary>
		private float timeLife;
		#endregion

		#region non-static program
		/// <summary> ボムのTransform群 </summary>
		private Transform[,] transformBombs;

		/// <summary> 　ステージのライン数 </summary>
		private int lines;

		/// <summary> ステージのアンカー数 </summary>
		private int rows;

		/// <summary> ミサイルのデフォルトのZ座標 </summary>
		private float defaultMissilePositionZ;

		/// <summary> 前回のArtifactのオーナー </summary>
		private QuestCharacter prevOwner;

		/// <summary> 　時間経過量 </summary>
		private float elapsedTimeLife;
		#endregion

		/// <summary> アクティベート時の初期化処理 </summary>
		public override void Activate(QuestCharacter owner)
		{
			// Read before base.Activate replaces Owner, so repositioning is skipped when the same
			// character fires twice in a row.
			this.prevOwner = Owner;
			base.Activate(owner);
			gameObject.SetActive(true);

			elapsedTimeLife = 0;
			setBombsPosition();
		}

		/// <summary>
		/// ボムの初期化
		/// </summary>
		private void initBombs()
		{
			// The grid is only built when bombParent has one child per line, named "0" upward,
			// each holding children named by row index.
			if (bombParent == null || bombParent.childCount != lines) return;

			transformBombs = new Transform[lines, rows];

			for (int i = 0; i < lines; i++)
			{
				var Line = bombParent.FindChild(i.ToString());

				for (int j = 0; j < rows; j++)
					transformBombs[i, j] = Line.FindChild(j.ToString());
			}
		}

		/// <summary>
		/// ボムの座標をチーム間で合せる
		/// </summary>
		private void setBombsPosition()
		{
			if (prevOwner == Owner)
				return;

			for (int i = 0; i < lines; i++)
			{
				for (int j = 0; j < rows; j++)
				{
					var anchorPos = Owner == QuestGameManager.Instance.Player ? QuestGameManager.Instance.Stage.GetAnchorPosition(i, j) : QuestGameManager.Instance.Stage.GetAnchorPosition(lines - i - 1, rows - j - 1);
					transformBombs[i, j].position = new Vector3(anchorPos.x, transformBombs[i, j].position.y, anchorPos.z);
				}
			}
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		private void Awake()
		{
			base.Awake();

			lines = QuestGameManager.Instance.Stage.Lines;
			rows = QuestGameManager.Instance.Stage.Rows;

			initBombs();

			elapsedTimeLife = 0f;
		}

		private void Update()
		{
			if (!IsActivate)
				return;

			// Once elapsed time reaches timeLife, for example 2.0 against a timeLife of 2, the
			// shell marks itself inactive before handing itself to the delegate.
			if (elapsedTimeLife >= timeLife)
			{
				IsActivate = false;
				Deactivate(this);
			}

			elapsedTimeLife += Time.deltaTime;
		}
	}
}
