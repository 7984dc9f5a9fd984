/*
 * Keeps one text badge per target GameObject in a static dictionary, instantiated from a Resources
 * prefab and parented under its target. Register sets the target, then the text, then the
 * position. The text setter resizes the badge to fit its text. SetText, Refresh and the position
 * calls look badges up by target. Unregister and Clear destroy badges and remove their entries.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JALVABEX.App
{
	using UI = UnityEngine.UI;

	public class Badge : MonoBehaviour
	{
		#region Define

		const string RESOURCE_LOCATION = "Prefab/Controller/Badge";

		//子オブジェクトの位置
		const string LOCATION_TEXT = "Text";

		//テキスト周囲のマージン
		static readonly Vector2 TEXT_MARGINE = new Vector2(8,8);

		#endregion

		#region Static

		static Dictionary<GameObject,Badge> badgeList = new Dictionary<GameObject, Badge>();

		/// <summary>
		/// Filled on first read of DEFAULT_POSITION, so Controller.Header is checked once and the
		/// result is reused afterwards.
		/// </summary>
		static Vector2? defaultPosition = null;

		public static Vector2 DEFAULT_POSITION
		{
			get
			{
				if(defaultPosition==null)
				{
					// Offset (10,0) on iOS and (7,0) otherwise.
					defaultPosition = Controller.Header==Controller.OSHeader.iOS?new Vector2(10,0):new Vector2(7,0);
				}

				return defaultPosition.Value;
			}
		}

		#endregion

		#region Static Public Function

		public static bool Register(GameObject target)
		{
			return Register(target,string.Empty);
		}

		public static bool Register(GameObject target,string text)
		{
			return Register(target,text,DEFAULT_POSITION);
		}

		public static bool Register(GameObject target,string text,Vector2 position)
		{
			// Returns false, creating nothing, for a null target or one already registered.
			if(target!=null&&!badgeList.ContainsKey(target))
			{
				var badge = create();

				badge.target = target;
				// Setting the text also resizes the badge. The position is applied last, after
				// reparenting, so it is relative to the target.
				badge.text = text;
				badge.position = position;

				badgeList.Add(target,badge);

				return true;
			}
			else
			{
				return false;
			}
		}

		public static bool Unregister(GameObject target)
		{
			if(target!=null&&badgeList.ContainsKey(target))
			{
				// A null or unknown target returns false.
				Destroy(badgeList[target].gameObject);
				badgeList[target] = null;
				badgeList.Remove(target);

				return true;
			}
			else
			{
				return false;
			}
		}

		public static bool SetText(GameObject target,string text)
		{
			if(target!=null&&badgeList.ContainsKey(target))
			{
				badgeList[target].text = text;

				return true;
			}
			else
			{
				return false;
			}
		}

		public static string GetText(GameObject target)
		{
			if(target!=null&&badgeList.ContainsKey(target))
			{
				return badgeList[target].text;
			}
			else
			{
				// Returns null for an unknown target, which callers can tell apart from an empty
				// badge text.
				return null;
			}
		}

		/// <summary>
		/// Returns the live Text component. Changes made through it do not resize the badge until
		/// Refresh is called.
		/// </summary>
		public static UI.Text GetTextComponent(GameObject target)
		{
			if(target!=null&&badgeList.ContainsKey(target))
			{
				return badgeList[target].textComponent;
			}
			else
			{
				return null;
			}
		}

		public static bool Refresh(GameObject target)
		{
			if(target!=null&&badgeList.ContainsKey(target))
			{
				var badge = badgeList[target];
				// The self-assignment runs the text setter again, so the size is recomputed from
				// the current preferred size.
				badge.text = badge.text;
				return true;
			}
			else
			{
				return false;
			}
		}

		public static bool SetPosition(GameObject target,Vector2 position)
		{
			if(target!=null&&badgeList.ContainsKey(target))
			{
				badgeList[target].position = position;

				return true;
			}
			else
			{
				return false;
			}
		}

		public static Vector2 GetPosition(GameObject target)
		{
			if(target!=null&&badgeList.ContainsKey(target))
			{
				return badgeList[target].position;
			}
			else
			{
				return Vector2.zero;
			}
		}

		public static void Clear()
		{
			// The keys are copied first because Unregister removes entries while the loop runs.
			var dest = new List<GameObject>(badgeList.Keys);

			foreach(var obj in dest)
			{
				Unregister(obj);
			}

			badgeList.Clear();
		}

		#endregion

		#region Private

		RectTransform rectTransform;
		UI.Text textComponent;
		GameObject targetGameObject;

		#endregion

		#region Awake

		void Awake()
		{
			rectTransform = GetComponent<RectTransform>();

			//子オブジェクトからコンポーネントの参照を取り出す
			var textLocation = this.transform.FindChild(LOCATION_TEXT);
			// The prefab must have a child named Text holding a UI Text component.
			textComponent = textLocation.GetComponent<UI.Text>();
		}

		#endregion

		#region Private Property

		string text
		{
			get
			{
				return textComponent.text;
			}
			set
			{
				textComponent.text = value;

				//テキスト長に応じて大きさを変更する
				var width = textComponent.preferredWidth + TEXT_MARGINE.x*2;
				// Each preferred dimension gets an 8-unit margin on each side. For example, a 6x14
				// text gives 22x30, and the width is raised to 30 to make a square; a 40x14 text
				// gives 56x30. The badge is never narrower than it is tall.
				var height = textComponent.preferredHeight + TEXT_MARGINE.y*2;
				if(height>width)width=height;
				rectTransform.sizeDelta = new Vector2(width,height);
			}
		}

		Vector2 position
		{
			get
			{
				return rectTransform.anchoredPosition;
			}
			set
			{
				rectTransform.anchoredPosition = value;
			}
		}

		GameObject target
		{
			get
			{
				return targetGameObject;
			}
			set
			{
				targetGameObject = value;

				if(targetGameObject!=null)
				{
					rectTransform.SetParent(targetGameObject.transform);
					// Scale is 1 on iOS and 0.7 otherwise, the same as for alert markers.
					rectTransform.localScale = Controller.Header==Controller.OSHeader.iOS?Vector3.one:Vector3.one*0.7f;
				}
			}
		}
		
		#endregion

		#region Private Static Function

		static Badge create()
		{
			// The prefab root must carry a Badge component; Awake finds rectTransform and the text
			// component before Register uses them.
			var gameObject = GameObject.Instantiate(Resources.Load(RESOURCE_LOCATION)) as GameObject;
			var badge = gameObject.GetComponent<Badge>();

			return badge;
		}

		#endregion
	}
}
