/*
 * Stores GameUnits grouped by integer unit type and keyed within each type by GetHashCode. It also
 * caches read-only snapshot lists per type: key 0 holds all units of the type, and other keys hold
 * lists filtered by class. Add and Remove mark the type dirty and evict the affected cache
 * entries, and the Get methods rebuild missing entries lazily. Returned lists are snapshots that
 * do not follow later changes, so callers must fetch them again. Dirty flags record which types
 * changed since ClearDirty, for polling through GetDirty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static Contra.ContraType;

namespace Contra
{
    public class UnitContainer : LORBERIA.SystemBase
    {
        /// <summary>
        /// Outer key is the unit type and inner key is the unit's GetHashCode; a second unit with
        /// an equal hash code is ignored by Add.
        /// </summary>
        private Dictionary<int, Dictionary<int, GameUnit>> m_container
            = new Dictionary<int, Dictionary<int, GameUnit>>();

        /// <summary>
        /// Only key presence matters; the stored value is always true.
        /// </summary>
        private Dictionary<int, bool> m_dirtyFlagList
            = new Dictionary<int, bool>();

        /// <summary>
        /// Per type, key 0 holds the full list and other keys hold class-filtered lists.
        /// </summary>
        private Dictionary<int, Dictionary<int, IList<GameUnit>>> m_readonlyDataListCache
            = new Dictionary<int, Dictionary<int, IList<GameUnit>>>();


        public UnitContainer()
        {

        }
        /// <summary>
        /// Shared empty source; each miss wraps it in a new read-only view.
        /// </summary>
        private static readonly List<GameUnit> EMPTY_DATA_LIST = new List<GameUnit>();

        public void Add(GameUnit unit)
        {
            int unitType = (int)unit.GetUnitType();
            Dictionary<int, GameUnit> unitTypeList = null;
            int unitKey = unit.GetHashCode();
            int unitClassKey = unit.GetClassKey();

            m_container.TryGetValue(unitType, out unitTypeList);
            if (unitTypeList == null)
            {
                unitTypeList = new Dictionary<int, GameUnit>();
                unitTypeList.Add(unitKey, unit);

                m_container.Add(unitType, unitTypeList);
                SetDirty(unitType, unitClassKey);
                return;
            }

            // A repeated Add of the same key changes nothing and does not mark the type dirty.
            if (unitTypeList.ContainsKey(unitKey))
                return;


            unitTypeList.Add(unitKey, unit);
            SetDirty(unitType, unitClassKey);
        }

        /// <summary>
        /// Marks the type dirty whenever its bucket exists, even if the unit was not in it; an
        /// emptied bucket is kept.
        /// </summary>
        public void Remove(GameUnit unit)
        {
            int unitType = (int)unit.GetUnitType();
            Dictionary<int, GameUnit> unitTypeList = null;

            m_container.TryGetValue(unitType, out unitTypeList);
            if (unitTypeList == null)
                return;

            int unitClassKey = unit.GetClassKey();
            unitTypeList.Remove(unit.GetHashCode());
            SetDirty(unitType, unitClassKey);
        }

        /// <summary>
        /// The read-only list cache is cleared here as well, so no cached list outlives the units
        /// it was built from.
        /// </summary>
        public void Clear()
        {
            // Dirty flags are cleared as well, so GetDirty reports false for every type afterward.
            m_container.Clear();
            m_dirtyFlagList.Clear();
            m_readonlyDataListCache.Clear();
        }


        /// <summary>
        /// True if any Add or Remove touched this type since the last ClearDirty or Clear.
        /// </summary>
        public bool GetDirty( UNIT_TYPE type)
        {
            int unitType = (int)type;

            if (!m_dirtyFlagList.ContainsKey(unitType))
                return false;
            return true;
        }

        /// <summary>
        /// Resets the flags of all types at once; there is no per-type reset.
        /// </summary>
        public void ClearDirty()
        {
            m_dirtyFlagList.Clear();
        }

        public  IList<GameUnit> GetTypeList(UNIT_TYPE type)
        {
            int unitType = (int)type;
            Dictionary<int, GameUnit> unitTypeList = null;

            m_container.TryGetValue(unitType, out unitTypeList);
            // A type with no bucket returns an empty list, and nothing is cached for it.
            if (unitTypeList == null)
                return EMPTY_DATA_LIST.AsReadOnly();


            IList<GameUnit> readonlyDataList = null;
            Dictionary<int, IList<GameUnit>> readonlyDataDictionaryList = null;

            if(m_readonlyDataListCache.ContainsKey(unitType))
            {
                m_readonlyDataListCache.TryGetValue(unitType, out readonlyDataDictionaryList);

                if(readonlyDataDictionaryList!=null)
                {
                    readonlyDataDictionaryList.TryGetValue(0, out readonlyDataList);
                }
            }

            if (readonlyDataList == null)
            {
                if(readonlyDataDictionaryList==null)
                {
                    readonlyDataDictionaryList = new Dictionary<int, IList<GameUnit>>();
                    m_readonlyDataListCache.Add(unitType, readonlyDataDictionaryList);
                }
                // A copy of the current values, in dictionary enumeration order; later changes to
                // the bucket do not appear in it.
                readonlyDataList = (new List<GameUnit>(unitTypeList.Values)).AsReadOnly();
                readonlyDataDictionaryList.Add(0,readonlyDataList);
            }

            return readonlyDataList;
        }

        /// <summary>
        /// Keeps only units whose runtime type is exactly T, so subclasses of T are left out.
        /// </summary>
        public  IList<GameUnit> GetTypeListFilter<T>(UNIT_TYPE type) where T : GameUnit
        {
            int unitType = (int)type;
            Dictionary<int, GameUnit> unitTypeList = null;

            m_container.TryGetValue(unitType, out unitTypeList);
            if (unitTypeList == null)
                return EMPTY_DATA_LIST.AsReadOnly();

            // Filtered lists are cached under the hash of T's type name.
            int unitClassType = typeof(T).ToString().GetHashCode();

            IList<GameUnit> readonlyDataList = null;
            Dictionary<int, IList<GameUnit>> readonlyDataDictionaryList = null;

            if (m_readonlyDataListCache.ContainsKey(unitType))
            {
                m_readonlyDataListCache.TryGetValue(unitType, out readonlyDataDictionaryList);

                if (readonlyDataDictionaryList != null)
                {
                    readonlyDataDictionaryList.TryGetValue(unitClassType, out readonlyDataList);
                }
            }

            if (readonlyDataList == null)
            {
                if (readonlyDataDictionaryList == null)
                {
                    readonlyDataDictionaryList = new Dictionary<int, IList<GameUnit>>();
                    m_readonlyDataListCache.Add(unitType, readonlyDataDictionaryList);
                }
                List<GameUnit> searchResultList = new List<GameUnit>();
                foreach (GameUnit unit in unitTypeList.Values)
                {
                    if (unit.GetType().Equals(typeof(T)))
                    {
                        searchResultList.Add(unit);
                    }
                }
                readonlyDataList = searchResultList.AsReadOnly();
                readonlyDataDictionaryList.Add(unitClassType, readonlyDataList);
            }




            return readonlyDataList;

        }






        /// <summary>
        /// A classType of 0 evicts the whole type's cache. Any other value evicts only that class's
        /// list and the full list, so other filtered lists of the type stay cached.
        /// </summary>
        private void SetDirty(int type,int classType=0)
        {
            if(!m_dirtyFlagList.ContainsKey(type))
            {
                m_dirtyFlagList.Add(type, true);
            }

            if(classType==0)
            {
                m_readonlyDataListCache.Remove(type);
            }
            else
            {
                Dictionary<int, IList<GameUnit>> readonlyDataDictionaryList = null;
                m_readonlyDataListCache.TryGetValue(type, out readonlyDataDictionaryList);

                if (readonlyDataDictionaryList != null)
                {
                    readonlyDataDictionaryList.Remove(classType);
                    readonlyDataDictionaryList.Remove(0);
                }
            }
            
        }
    }
}
