/*
 * Keeps one ordered task list per category index and runs a category's tasks front to back on each
 * Execute call. The run goes on while tasks return true and stops at the first false or at the
 * first entry still marked as next-run. Register gives every entry a serial from one counter
 * shared by all categories. GetList grows the list set only when registering. The static pause
 * flag stops Execute on every manager at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LORBERIA
{
	// タスク管理クラス
	// カテゴリ毎のタスクの列を、登録順に実行する.
	// 実行中のタスクが false を返すと、そのカテゴリの後続タスクは次回の実行まで待つ.
	// true を返すと、(消去指定なら列から外して) 同じ実行の中で次のタスクへ進む.
	public class TaskManager : SystemBase
	{
		// タスク関数
		// tThis : このタスクの識別ID、nExecNum : 実行回数(初回が1)、fExecSec : 初回実行からの経過秒、tParam : 登録時のパラメータ
		public delegate bool Task(ID tThis, int nExecNum, float fExecSec, object tParam);

		// グローバルタスクのカテゴリ
		public enum GLOBAL_TASK_TYPE
		{
			CAMERA_UPDATE = 2,
		}

		// タスクの識別ID (カテゴリの指定にも使う)
		public struct ID
		{
			public int group;		// カテゴリ
			/// <summary>
			/// Serials start at 1, so serial 0 matches no entry in Remove or Find.
			/// </summary>
			public int serial;		// タスクの通し番号 (0 はカテゴリのみの指定)

			public ID(int group, int serial = 0)
			{
				this.group = group;
				this.serial = serial;
			}

			public static implicit operator ID(int group) { return new ID(group); }
			public static implicit operator ID(uint group) { return new ID((int)group); }
			/// <summary>
			/// The enum's value becomes the group, with serial 0.
			/// </summary>
			public static implicit operator ID(Enum group) { return new ID(Convert.ToInt32(group)); }
		}

		// 登録されたタスク
		private class Entry
		{
			public ID id;
			public Task task;
			public object param;
			public object localData;
			public int execNum;
			public float execSec;
			public bool isNext;		// AddNext で登録され、次回の実行から動く
		}

		// 全タスクマネージャーの一時停止
		private static bool s_globalPause = false;

		private List<List<Entry>> m_categories;
		private int m_capacity;
		/// <summary>
		/// It is pre-incremented, so the first task gets serial 1. Serials are unique across all
		/// categories of this manager.
		/// </summary>
		private int m_serial = 0;

		public TaskManager(int categories, int capacity = 50)
		{
			// Capacity only sets the starting size of each list, including lists added later by
			// GetList.
			m_capacity = capacity;
			m_categories = new List<List<Entry>>(categories);
			for (int i = 0; i < categories; i++)
			{
				m_categories.Add(new List<Entry>(capacity));
			}
		}

		public TaskManager(Enum categories, int capacity = 50)
			: this(Convert.ToInt32(categories), capacity)
		{
		}

		// 全タスクマネージャーの実行を止める / 再開する
		public static void GlobalPause(bool enable)
		{
			s_globalPause = enable;
		}

		// カテゴリの最後にタスクを登録する (同じ実行の中で順番が来れば動く)
		public ID Add(ID category, Task task, object param = null)
		{
			return Register(category, -1, task, param, false);
		}

		// カテゴリの最後にタスクを登録する (次回の実行から動く)
		public ID AddNext(ID category, Task task, object param = null)
		{
			return Register(category, -1, task, param, true);
		}

		// カテゴリの指定位置にタスクを登録する (0 が先頭)
		public ID Insert(ID category, int index, Task task, object param = null)
		{
			return Register(category, index, task, param, false);
		}

		// カテゴリのタスクを実行する
		// isClear : true を返したタスクを列から外す
		public void Execute(ID category, bool isClear = true)
		{
			if (s_globalPause)
			{
				return;
			}

			List<Entry> list = GetList(category.group, false);
			if (list == null)
			{
				return;
			}

			foreach (Entry e in list)
			{
				// Tasks added by AddNext before this call become runnable now. Those added by
				// AddNext during this call keep the flag and stop the loop.
				e.isNext = false;
			}

			int index = 0;
			while (index < list.Count)
			{
				Entry entry = list[index];
				if (entry.isNext)
				{
					// Any entries behind a next-run entry also wait, even if they were added
					// normally.
					break;
				}

				// The first call sees execSec 0. From the second call on, each frame's deltaTime
				// is added, so call 2 sees one deltaTime.
				if (entry.execNum > 0)
				{
					entry.execSec += Time.deltaTime;
				}
				entry.execNum++;

				bool isFinished = entry.task(entry.id, entry.execNum, entry.execSec, entry.param);
				if (!isFinished)
				{
					// A task returning false stays in place and runs again on the next Execute.
					break;
				}

				// The task may have inserted or removed entries while running, so its position is
				// looked up again.
				int now = list.IndexOf(entry);
				if (now < 0)
				{
					// タスク内で外された場合は、その位置から続ける
					index = Mathf.Min(index, list.Count);
					continue;
				}

				if (isClear)
				{
					list.RemoveAt(now);
					// The following entry moves into the removed slot, so the index stays the
					// same.
					index = now;
				}
				else
				{
					// Without clearing, finished tasks stay in the list and run again on every
					// Execute.
					index = now + 1;
				}
			}
		}

		// カテゴリにタスクが無いか
		public bool IsEmpty(ID category)
		{
			List<Entry> list = GetList(category.group, false);
			return (list == null || list.Count == 0);
		}

		// カテゴリの先頭 (実行中) のタスクが指定のタスクか
		public bool IsTaskType(ID category, Task task)
		{
			List<Entry> list = GetList(category.group, false);
			if (list == null || list.Count == 0)
			{
				return false;
			}

			// Delegate equality compares the target and the method, so an equal but separately
			// created delegate also matches.
			return list[0].task.Equals(task);
		}

		// 指定IDのタスクを外す
		public void Remove(ID id)
		{
			List<Entry> list = GetList(id.group, false);
			if (list == null)
			{
				return;
			}

			// Only the list of id.group is searched. Since serials are unique, at most one entry
			// is removed.
			list.RemoveAll(e => e.id.serial == id.serial);
		}

		// カテゴリのタスクを全て外す
		public void RemoveCategory(ID category)
		{
			List<Entry> list = GetList(category.group, false);
			if (list != null)
			{
				list.Clear();
			}
		}

		// 全てのタスクを外す
		public void RemoveAll()
		{
			foreach (List<Entry> list in m_categories)
			{
				list.Clear();
			}
		}

		// タスク毎のデータを保存する
		public void SetLocalData(ID id, object data)
		{
			Entry entry = Find(id);
			if (entry != null)
			{
				entry.localData = data;
			}
		}

		// タスク毎のデータを取得する (未設定なら null)
		public object GetLocalData(ID id)
		{
			Entry entry = Find(id);
			return (entry != null) ? entry.localData : null;
		}

		private ID Register(ID category, int index, Task task, object param, bool isNext)
		{
			List<Entry> list = GetList(category.group, true);
			Entry entry = new Entry
			{
				id = new ID(category.group, ++m_serial),
				task = task,
				param = param,
				isNext = isNext,
			};

			// An index of -1 or any index past Count appends. An index equal to Count inserts at
			// the end.
			if (index < 0 || list.Count < index)
			{
				list.Add(entry);
			}
			else
			{
				list.Insert(index, entry);
			}

			return entry.id;
		}

		private Entry Find(ID id)
		{
			List<Entry> list = GetList(id.group, false);
			if (list == null)
			{
				return null;
			}

			return list.Find(e => e.id.serial == id.serial);
		}

		// カテゴリ数を超えた指定は、登録時に列を増やす
		private List<Entry> GetList(int group, bool create)
		{
			if (group < 0)
			{
				return null;
			}

			// Example: with 3 lists and group 5, lists 3, 4 and 5 are added.
			while (create && m_categories.Count <= group)
			{
				m_categories.Add(new List<Entry>(m_capacity));
			}

			// Lookups that do not create a list return null for an unknown group, so Execute,
			// Remove and the other callers ignore it.
			return (group < m_categories.Count) ? m_categories[group] : null;
		}
	}
}
