/*
 * Keeps only the object configured for the current difficulty. A one-shot local task waits until
 * the engine exists, then compares the level flow's difficulty string with each entry's enum name.
 * The first match is either instantiated at this transform or reparented as it is, and this
 * GameObject is then destroyed. With no match nothing is created and only this component is
 * removed.
 */
using UnityEngine;
using LORBERIA;

namespace Contra
{
	/*! @brief	難易度別ゲームオブジェクトセレクタ
	 */
	public class DifficultyLevelObjectSelector : ObjectBase
	{
		/*! @brief	内部情報を示す構造体
		 */
		[System.Serializable]
		private class DifficultyData
		{
			public GameObject	prefab;                                                 //!<	プレハブ：インスタンスはインスタンス化設定を参照
			public ContraType.STAGE_DIFFICULT		difficult	= ContraType.STAGE_DIFFICULT.NORMAL;	//!<	このプレハブ採用となる難易度
			public bool							instantiate	= true;					//!<	trueならインスタンスにして使用する
		}


		/*! @brief	ローカルタスクタイプ
		 */
		private enum TASK_TYPE
		{
			INITIALIZE,
			MAX_NUM,
		}


		[SerializeField]
		private DifficultyData[]	m_difficultyList;
		private TaskManager			m_taskManager	= new TaskManager(10, 50);	//!<	ローカルタスクマネージャ



		/*! @brief	Awake
		 */
		private void Awake()
		{
			//	プレハブが設定されていないなら自殺
			if (m_difficultyList == null)
			{
				// Removes only the component, so neither Update nor the task ever runs, and the
				// GameObject stays.
				Destroy(this);
				return;
			}

			//	初期化タスク
			m_taskManager.Add((int)TASK_TYPE.INITIALIZE, new TaskManager.Task(Task_Initialize), null);
		}


		/*! @brief	Update
		 */
		private void Update()
		{
			for (int i = 0, num = (int)TASK_TYPE.MAX_NUM; i < num; i++)
				m_taskManager.Execute(i, true);
		}


		/*! @brief	初期化
		 */
		private bool Task_Initialize(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			//	ゲームエンジンが準備できるまで待つ
			if (ContraGameEngine.GetInstance() == null)
				return false;

			GameLevelFlow levelFlow = ContraGameEngine.GetInstance().GetGameLevelFlow();
			// An empty difficulty never equals an enum name, so nothing is chosen.
			string difficult = levelFlow.GetDifficulty();

			//	難易度に応じて選択し、ステージ上に生成する
			foreach (var difficultyData in m_difficultyList)
			{
				//	検出
				if (!difficult.Equals(difficultyData.difficult.ToString())) continue;

				//	オブジェクト生成
				if (difficultyData.instantiate)
				{
					//	インスタンス
					if (difficultyData.prefab != null)
					{
						GameObject unitObject = PrefabPool.Instantiate(difficultyData.prefab, transform.position);

						//	この自身を親に設定する
						unitObject.transform.parent = transform.parent;
						// Scales multiply per axis, so a selector at (2,2,1) with a prefab at
						// (1,0.5,1) gives (2,1,1).
						unitObject.transform.localScale = new Vector3(transform.localScale.x * unitObject.transform.localScale.x,
																		transform.localScale.y * unitObject.transform.localScale.y,
																		transform.localScale.z * unitObject.transform.localScale.z);
						unitObject.transform.localRotation = transform.localRotation;
					}
				}
				else
				{
					//	再配置
					difficultyData.prefab.transform.parent = transform.parent;
				}

				//	この自身を削除

				Destroy(gameObject);
				break;
			}

			//	自身を削除
			Destroy(this);

			// Returns true whether or not a match was found.
			return true;
		}
	};
}
