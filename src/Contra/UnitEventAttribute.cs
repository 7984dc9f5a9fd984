/*
 * Base for GameUnits attached to events. It offers overridable hooks for the event's start checks,
 * lifecycle and messages, and helpers that reach the engine, player, level flow, camera and enemy
 * list. By default the hooks do nothing and the two checks return true, so a subclass overrides
 * only what it needs. It registers as EVENT type unless another type is given.
 */
using Garvetra.SwfcContra;
using System.Linq;
using UnityEngine;

namespace Contra
{
	/// <summary>
	/// イベント GameUnit アトリビュートクラス
	/// 決められたタイミングで処理を行い、決められたタイミングで終了します。
	/// 配置上の外見は GameUnit になんら変わりはありません。
	/// GameUnit を制御するように作用したり、演出を加えたりします。
	/// </summary>
	public class UnitEventAttribute : GameUnit
	{
		public UnitEventAttribute()
		{
		}

		public virtual bool CheckStart()
		{
			return true;
		}

		public virtual bool CheckActive()
		{
			return true;
		}

		public virtual void OnEventStart()
		{
		}

		public virtual void OnEventStarted()
		{
		}

		public virtual void OnEventUpdate()
		{
		}

		public virtual void OnEventFinish()
		{
		}

		public virtual void OnEventDestroy()
		{
		}

		public virtual void OnEventMessage(string message, object obj)
		{
		}

		protected override void Construct(ContraType.UNIT_TYPE type)
		{
			if (type == ContraType.UNIT_TYPE.NONE)
			{
				type = ContraType.UNIT_TYPE.EVENT;
			}
			base.Construct(type);
		}

		/// <summary>
		/// Looks on the unit's main object and returns null when there is no main object or no
		/// UnitEvent on it.
		/// </summary>
		protected UnitEvent GetUnitEvent()
		{
			GameObject unitMainObject = GetUnitMainObject();
			if (unitMainObject == null)
			{
				return null;
			}
			UnitEvent component = unitMainObject.GetComponent<UnitEvent>();
			if (component == null)
			{
				return null;
			}
			return component;
		}

		protected EnemyPopEventBase GetEnemyPopEvent()
		{
			UnitEvent unitEvent = GetUnitEvent();
			if (unitEvent == null)
			{
				return null;
			}
			// The explicit cast throws InvalidCastException when the UnitEvent is not an
			// EnemyPopEventBase, so call this only for enemy pop events.
			EnemyPopEventBase enemyPopEventBase = (EnemyPopEventBase)unitEvent;
			if (enemyPopEventBase == null)
			{
				return null;
			}
			return enemyPopEventBase;
		}

		protected Player GetPlayer()
		{
			return ContraGameEngine.GetCommonWork().Player;
		}

		protected LORBERIA.LevelPlayer GetLevelPlayer()
		{
			return ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer();
		}

		protected LORBERIA.SceneBlock GetCurrentSceneBlock()
		{
			LORBERIA.LevelPlayer levelPlayer = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer();
			return levelPlayer.GetCurrentSceneBlock();
		}

		/// <summary>
		/// Walks upward starting at the parent, not at this object, and returns the nearest
		/// ancestor SceneBlock, or null after reaching the root.
		/// </summary>
		protected LORBERIA.SceneBlock GetParentSceneBlock()
		{
			Transform parent = transform.parent;
			while (parent != null)
			{
				LORBERIA.SceneBlock component = parent.gameObject.GetComponent<LORBERIA.SceneBlock>();
				if (component != null)
				{
					return component;
				}
				parent = parent.parent;
			}
			return null;
		}

		protected Camera GetGameCamera()
		{
			ContraGameEngine contraGameEngine = ContraGameEngine.GetInstance();
			if (contraGameEngine == null)
			{
				return null;
			}
			return contraGameEngine.GetGameCamera();
		}

		/// <summary>
		/// Falls back to an empty rectangle at the origin when the engine or its camera is missing.
		/// </summary>
		protected Rect GetGameCameraRect()
		{
			ContraGameEngine contraGameEngine = ContraGameEngine.GetInstance();
			if (contraGameEngine != null)
			{
				Camera gameCamera = contraGameEngine.GetGameCamera();
				if (gameCamera != null)
				{
					return GetCameraRect(gameCamera);
				}
			}
			return new Rect(0f, 0f, 0f, 0f);
		}

		protected Rect GetCameraRect(Camera camera)
		{
			// A perspective camera has no orthographic size to measure the rectangle by, so this
			// logs an error and returns an empty rectangle.
			if (!camera.orthographic)
			{
				Debug.LogError("カメラが orthographic ではありません。プロパティを確認して下さい。");
				return new Rect(0f, 0f, 0f, 0f);
			}
			Vector3 position = camera.transform.position;
			float x = position.x;
			float y = position.y;
			float orthographicSize = camera.orthographicSize;
			float num = orthographicSize * camera.aspect;
			return new Rect(x - num, y - orthographicSize, num * 2f, orthographicSize * 2f);
		}

		/// <summary>
		/// Counts units of type ENEMY in the shared unit container, returning 0 when either the
		/// shared work or the list is missing.
		/// </summary>
		protected int GetEnemyCount()
		{
			CommonWork commonWork = ContraGameEngine.GetCommonWork();
			if (commonWork == null)
			{
				return 0;
			}
			System.Collections.Generic.IList<GameUnit> typeList = commonWork.UnitContainer.GetTypeList(ContraType.UNIT_TYPE.ENEMY);
			if (typeList == null)
			{
				return 0;
			}
			return typeList.Count;
		}

		protected Rect GetUnitGraphics2DBounds(GameUnit gameUnit)
		{
			GameObject unitGraphics2DObject = gameUnit.GetUnitGraphics2DObject();
			SpriteRenderer[] componentsInChildren = unitGraphics2DObject.GetComponentsInChildren<SpriteRenderer>();
			// Each SpriteRenderer's bounds come from the SpriteRendererUtility helper and are then
			// merged into one rectangle.
			Bounds[] bounds = componentsInChildren.Select((SpriteRenderer i) => Garvetra.SwfcContra.SwfcUtility.SpriteRendererUtility.GetBounds(i)).ToArray();
			return GetMaxBounds(bounds);
		}

		/// <summary>
		/// Union of the bounds: boxes x 0..2, y 0..1 and x 1..3, y -1..0.5 give x 0, y -1, width 3,
		/// height 2. An empty array leaves the seed values in place, so the rectangle starts at
		/// float.MaxValue with a size of negative infinity.
		/// </summary>
		protected Rect GetMaxBounds(Bounds[] bounds)
		{
			float num = float.MaxValue;
			float num2 = float.MaxValue;
			float num3 = float.MinValue;
			float num4 = float.MinValue;
			foreach (Bounds bounds2 in bounds)
			{
				num = ((num > bounds2.min.x) ? bounds2.min.x : num);
				num2 = ((num2 > bounds2.min.y) ? bounds2.min.y : num2);
				num3 = ((num3 < bounds2.max.x) ? bounds2.max.x : num3);
				num4 = ((num4 < bounds2.max.y) ? bounds2.max.y : num4);
			}
			return new Rect(num, num2, num3 - num, num4 - num2);
		}
	}
}
