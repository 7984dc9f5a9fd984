/*
 * Reuses battle GameObjects loaded from Resources by keeping up to CACHE_SIZE instances tagged
 * with a string key. Get scans the slots from the front, hands back the first inactive object with
 * a matching key, and otherwise instantiates the prefab at the given path and records it in the
 * first empty slot. Initialize must run before Get, because it creates the slot array and finds
 * the "ObjectPool" parent. After Clear, Get cannot run until Initialize is called again.
 */
using UnityEngine;
using Jalvabex.Singleton;
namespace Jalvabex.Battle
{
	public class BattleObjectPool : SingletonBase<BattleObjectPool>
	{
		/// <summary>The pool in the scene (the battle manager adds it).</summary>
		public static BattleObjectPool Instance { get { return GetInstance; } }

		/// <summary>GameObjectをキャッシュする配列のサイズ</summary>
		private readonly int CACHE_SIZE = 20;
		/// <summary>オブジェクトをキャッシュする配列</summary>
		private BattleObjectCache[] objCacheArray = null;
		/// <summary>生成する親</summary>
		private Transform parentObj = null;
		public class BattleObjectCache
		{
			/// <summary>キー</summary>
			public string key = "";
			/// <summary>オブジェクト</summary>
			public GameObject obj = null;
			/// <summary>コンストラクタ</summary>
			/// <param name="key">キー(使っていいかimageがかぶってる場合いけない)</param>
			/// <param name="obj">オブジェクト</param>
			public BattleObjectCache(string key, GameObject obj)
			{
				this.key = key;
				this.obj = obj;
			}
		}
		
		/// <summary>初期化</summary>
		public void Initialize()
		{
			objCacheArray = new BattleObjectCache[CACHE_SIZE];
			parentObj = GameObject.Find("ObjectPool").transform;			
		}
		/// <summary>クリア(このクラスを使わない場合)</summary>
		public void Clear()
		{
			objCacheArray = null;
		}

		/// <summary>キャッシュを取得</summary>
		/// <param name="key">キー(使っていいかimageがかぶってる場合いけない)</param>
		/// <param name="path">パス</param>
		/// <returns>キャッシュ</returns>
		public GameObject Get(string key, string path)
		{

			// キャッシュ検索
			GameObject cache = null;
			// i stays in scope after the loop and ends up as the matching slot, the first empty
			// slot, or CACHE_SIZE when every slot is taken.
			int i = 0;
			for(i = 0; i < objCacheArray.Length; ++i){
				if(objCacheArray[i] != null){

					// キャッシュ発見
					if(objCacheArray[i].key.Equals(key) && objCacheArray[i].obj != null && objCacheArray[i].obj.activeInHierarchy == false){
						cache = objCacheArray[i].obj;
						Debug.Log("CACHE FOUND " + key + " " + i);
						break;
					}
				}else{
					// 追加する場所発見
					break;
				}
			}
			
			if(cache == null){
				if( i < CACHE_SIZE ){
					// 新しくキャッシュする
					cache = Instantiate(Resources.Load(path)) as GameObject;
					cache.transform.SetParent(parentObj);
					objCacheArray[i] = new BattleObjectCache(key, cache);
					Debug.Log("CACHE MISSING " + key + " " + cache.name + " " + i);
				}else{
					// With every slot full, the new object gets no pool parent and is never
					// tracked.
					cache = Instantiate(Resources.Load(path)) as GameObject;
					Debug.Log("CACHE IS FULL");
				}
			}
			
			return cache;

		}
		
	}
}
