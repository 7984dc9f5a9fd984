/*
 * Shows a resizable text badge on a UI object and keeps at most one badge per target in a static
 * dictionary keyed by that object. Register loads and instantiates the prefab, parents it to the
 * target, sizes it to its text and places it. Every other static method looks the badge up by its
 * target and returns false, null or zero when none is registered. Setting the text always
 * recomputes the badge size, so the badge is never narrower than it is tall.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Badge管理クラス
/// Badge.Register(gameObject, "TEXT")で指定したオブジェクトの左上にバッジを表示。
/// </summary>
public class Badge : MonoBehaviour
{
	private const string RESOURCE_LOCATION = "Prefab/Base/Badge";
	private const string LOCATION_TEXT = "Text";

	/// <summary>
	/// Offset used by the two shorter Register overloads.
	/// </summary>
	public static readonly Vector2 DEFAULT_POSITION = new Vector2(10f, 0f);
	/// <summary>
	/// Padding added on each side of the text, so each dimension grows by 16 over the text's
	/// preferred size.
	/// </summary>
	private static readonly Vector2 TEXT_MARGIN = new Vector2(8f, 8f);
	/// <summary>
	/// Shared by all badges; entries leave only through Unregister and Clear, and a second Register
	/// for the same target is refused.
	/// </summary>
	private static Dictionary<GameObject, Badge> badgeList = new Dictionary<GameObject, Badge>();

	private RectTransform rectTransform;
	private Text textComponent;
	private GameObject targetGameObject;

	private void Awake()
	{
		// Awake runs during Instantiate in create, so these references are ready before Register
		// sets any property; the prefab needs a child named "Text" holding a Text component.
		rectTransform = GetComponent<RectTransform>();
		var transform = base.transform.FindChild(LOCATION_TEXT);
		textComponent = transform.GetComponent<Text>();
	}

	//表示テキスト
	private string text
	{
		set
		{
			textComponent.text = value;
			// Example: preferred 20 by 24 gives 36 by 40, and since height is larger the width
			// becomes 40, a circle-like square; a long text of width 100 gives 116 by 40.
			float width = textComponent.preferredWidth + TEXT_MARGIN.x * 2;
			float height = textComponent.preferredHeight + TEXT_MARGIN.y * 2;
			if (height > width)
				width = height;
			rectTransform.sizeDelta = new Vector2(width, height);
		}
		get { return textComponent.text; }
	}

	//表示位置
	private Vector2 position
	{
		// Anchored position, so the offset is measured from the anchors set in the prefab.
		set { rectTransform.anchoredPosition = value; }
		get { return rectTransform.anchoredPosition; }
	}

	//登録Object
	private GameObject target
	{
		set
		{
			targetGameObject = value;
			if (targetGameObject != null)
			{
				rectTransform.SetParent(targetGameObject.transform);
				// SetParent keeps the world scale by adjusting the local scale, so the scale is
				// reset to show the badge at its prefab size under any parent.
				rectTransform.localScale = Vector3.one;
			}
		}
		get { return targetGameObject; }
	}

	//生成
	private static Badge create()
	{
		var obj = (GameObject)Instantiate(Resources.Load(RESOURCE_LOCATION));
		var script = obj.GetComponent<Badge>();
		return script;
	}

	/// <summary>
	/// 登録
	/// </summary>
	/// <param name="target">バッジの親にするオブジェクト</param>
	/// <returns>リスト上で追加された場合true</returns>
	public static bool Register(GameObject target)
	{
		return Register(target, string.Empty);
	}

	/// <summary>
	/// 登録
	/// </summary>
	/// <param name="target">バッジの親にするオブジェクト</param>
	/// <param name="text">バッジの内容</param>
	/// <returns>リスト上で追加された場合true</returns>
	public static bool Register(GameObject target, string text)
	{
		return Register(target, text, DEFAULT_POSITION);
	}

	/// <summary>
	/// 登録
	/// </summary>
	/// <param name="target">バッジの親にするオブジェクト</param>
	/// <param name="text">バッジの内容</param>
	/// <param name="position">乗せるオブジェクトの左上からのオフセット</param>
	/// <returns>リスト上で追加された場合true</returns>
	public static bool Register(GameObject target, string text, Vector2 position)
	{
		if (target != null && !badgeList.ContainsKey(target))
		{
			var script = create();
			// The parent is set first so size and anchored position are applied within the
			// target's layout.
			script.target = target;
			script.text = text;
			script.position = position;
			badgeList.Add(target, script);
			return true;
		}
		return false;
	}

	/// <summary>
	/// 解除
	/// </summary>
	/// <param name="target">バッジの親にしたオブジェクト</param>
	/// <returns>削除できた場合true</returns>
	public static bool Unregister(GameObject target)
	{
		if (target != null && badgeList.ContainsKey(target))
		{
			// Destroy removes the object at the end of the frame, while the entry is dropped at
			// once, so the target can be registered again immediately.
			Destroy(badgeList[target].gameObject);
			badgeList[target] = null;
			badgeList.Remove(target);
			return true;
		}
		return false;
	}

	/// <summary>
	/// バッジの内容を変更
	/// </summary>
	/// <param name="target">バッジの親にしたオブジェクト</param>
	/// <param name="text">バッジの内容</param>
	/// <returns>設定できた場合true</returns>
	public static bool SetText(GameObject target, string text)
	{
		if (target != null && badgeList.ContainsKey(target))
		{
			badgeList[target].text = text;
			return true;
		}
		return false;
	}

	/// <summary>
	/// バッジの内容を取得
	/// </summary>
	/// <param name="target">バッジの親にしたオブジェクト</param>
	/// <returns>存在していた場合、バッジの内容</returns>
	public static string GetText(GameObject target)
	{
		if (target != null && badgeList.ContainsKey(target))
		{
			return badgeList[target].text;
		}
		return null;
	}

    /// <summary>
    /// Textのコンポーネントとの参照を取得
    /// </summary>
    /// <param name="target">バッジの親にしたオブジェクト</param>
    /// <returns>存在していた場合、Textコンポーネント</returns>
    public static Text GetTextComponent(GameObject target)
    {
        if (target != null && badgeList.ContainsKey(target))
        {
            return badgeList[target].textComponent;
        }
        return null;
    }

    /// <summary>
    /// バッジの内容を再セット
    /// </summary>
    /// <param name="target">バッジの親にしたオブジェクト</param>
    /// <returns>設定できた場合true</returns>
    public static bool Refresh(GameObject target)
	{
		if (target != null && badgeList.ContainsKey(target))
		{
			var script = badgeList[target];
			// Assigning the text to itself reruns the setter, which resizes the badge from the
			// current preferred size, for example after the font is changed through
			// GetTextComponent.
			script.text = script.text;
			return true;
		}
		return false;
	}

	/// <summary>
	/// バッジのポジションを変更
	/// </summary>
	/// <param name="target">バッジの親にしたオブジェクト</param>
	/// <param name="position">親オブジェクトの左上からのオフセット</param>
	/// <returns>設定できた場合true</returns>
	public static bool SetPosition(GameObject target, Vector2 position)
	{
		if (target != null && badgeList.ContainsKey(target))
		{
			badgeList[target].position = position;
			return true;
		}
		return false;
	}

	/// <summary>
	/// バッジのポジションを取得
	/// </summary>
	/// <param name="target">バッジの親にしたオブジェクト</param>
	/// <returns>存在していた場合、親オブジェクトの左上からのオフセット</returns>
	public static Vector2 GetPosition(GameObject target)
	{
		if (target != null && badgeList.ContainsKey(target))
		{
			return badgeList[target].position;
		}
		// Zero is also a valid offset, so use GetText or a Register result to tell a missing badge
		// apart.
		return Vector2.zero;
	}

	/// <summary>
	/// 削除
	/// </summary>
	public static void Clear()
	{
		// Keys are copied first because Unregister removes entries, which would break enumeration
		// of the dictionary itself.
		var keys = new List<GameObject>(badgeList.Keys);
		foreach (var key in keys)
		{
			Unregister(key);
		}
		badgeList.Clear();
	}
}
