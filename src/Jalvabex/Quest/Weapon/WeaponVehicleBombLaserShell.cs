/*
 * Positions a row of lasers and a grid of bombs over the stage anchors for the character that
 * fires it, then deactivates itself after timeLife seconds. Awake reads the stage size and caches
 * child transforms. Activate stores the owner through the base class and repositions. Update times
 * the shell and passes it to the shared Deactivate delegate.
 */
using UnityEngine;

namespace Jalvabex.Quest.Weapon
{
	public class WeaponVehicleBombLaserShell : WeaponVehicleBombShell
	{
		#region non-static / use inspector
		[SerializeField]
		/// <summary> 　レーザーの親のTransform </summary>
		private Transform laserParent;

		[SerializeField]
		/// <summary>　ボムの親のTransform </summary>
		private Transform bombParent;

		[SerializeField]
		/// <summary>　単位時間 </summary>
		private float timeLife;
		#endregion

		#region non-static / use program
		/// <summary> 　レーザーのTransform群 </summary>
		private Transform[] transformLasers;

		/// <summary> ボムのTransform群 </summary>
		private Transform[,] transformBombs;

		/// <summary> 　ステージのライン数 </summary>
		private int lines;

		/// <summary> ステージのアンカー数 </summary>
		private int rows;

		/// <summary> レーザーのデフォルトのZ座標 </summary>
		private float defaultLaserPositionZ;

		/// <summary> 前回のArtifactのオーナー </summary>
		private QuestCharacter prevOwner;

		/// <summary> 　時間経過量 </summary>
		private float elapsedTimeLife;
		#endregion

		/// <summary> アクティベート時の初期化処理 </summary>
		public override void Activate(QuestCharacter owner)
		{
			// Read before base.Activate overwrites Owner, so repositioning is skipped when the
			// same character fires again; on first use it is null.
			this.prevOwner = Owner;
			base.Activate(owner);
			gameObject.SetActive(true);

			elapsedTimeLife = 0;

			setLasersPosition();
			setBombsPosition();
		}

		/// <summary>
		/// レーザー発射位置の初期化
		/// </summary>
		private void initLasers()
		{
			// Caching needs exactly one child per row, named by index from "0"; otherwise
			// transformLasers is left unset.
			if (laserParent == null || laserParent.childCount != rows) return;

			transformLasers = new Transform[rows];
			defaultLaserPositionZ = laserParent.position.z;

			for (int i = 0; i < rows; i++)
				transformLasers[i] = laserParent.FindChild(i.ToString());
		}

		/// <summary>
		/// ボムの初期化
		/// </summary>
		private void initBombs()
		{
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
		/// レーザー発射位置を技発動キャラクターにあわせる
		/// </summary>
		private void setLasersPosition()
		{
			if (prevOwner == Owner)
				return;

			// The player uses anchor column i of the first line; any other owner mirrors the
			// index, so with rows = 3 laser 0 takes the x of anchor (0, 2).
			for (int i = 0; i < rows; i++)
				transformLasers[i].position = new Vector3(Owner == QuestGameManager.Instance.Player ? QuestGameManager.Instance.Stage.GetAnchorPosition(0, i).x : QuestGameManager.Instance.Stage.GetAnchorPosition(0, rows - i - 1).x, 0, 0);

			// For a non-player owner the parent's z is negated and it is turned 180 degrees about
			// Y so the lasers face the other way.
			laserParent.position = new Vector3(laserParent.position.x, laserParent.position.y, Owner == QuestGameManager.Instance.Player ? defaultLaserPositionZ : -defaultLaserPositionZ);
			laserParent.eulerAngles = new Vector3(0, Owner == QuestGameManager.Instance.Player ? 0 : 180, 0);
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
					// A non-player owner mirrors both indices: with lines = 2 and rows = 3, bomb
					// [0, 0] takes anchor (1, 2); each bomb keeps its own height.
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

			initLasers();
			initBombs();

			elapsedTimeLife = 0f;
		}

		private void Update()
		{
			if (!IsActivate)
				return;

			if (elapsedTimeLife >= timeLife)
			{
				IsActivate = false;
				Deactivate(this);
			}

			elapsedTimeLife += Time.deltaTime;
		}
	}
}
