/*
 * Asset data that pairs a level's root prefab object with its LevelPlayer settings.
 */
using UnityEngine;
using System;

namespace LORBERIA {
  public class LevelPack : ScriptableObjectProcessor<LevelPack> {
    public UnityEngine.Object rootPrefab;

    public LevelPlayer.LevelSettings levelSettings;
  }
}
