/*
 * Reads map settings from the manager's parameter dictionaries to set the wall sprite type, the
 * map size and the weather, then downloads the map textures and tracks each texture slot in a flag
 * array. Initialize sizes the flag array and the A* grid and applies weather. LoadMapTexture must
 * run after Initialize, because it writes into the flag array. Downloads complete asynchronously,
 * so IsLoadImageComplete is polled until every slot is flagged, whether its key was missing, its
 * download succeeded or its download failed. Subclasses supply the lookups of pieces by point.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine.UI;

namespace Jalvabex.MapBase
{
    public abstract class Map<T> : MapBase<T> where T : MapManager<T>
    {
        public enum WALL_SPRITE_TYPE
        {
            Box,
            SpriteRoad,
            Sprite,
        }

        /// <summary>
        /// Describes one texture slot that shares a downloaded image: its indexed ImageDic key, the
        /// name it is stored under in MapTextureDic, and its flag index.
        /// </summary>
        private struct LoadMapContainer
        {
            public string Key;
            public string Value;
            public int Index;

            public LoadMapContainer(string key, string value, int index)
            {
                this.Key = key;
                this.Value = value;
                this.Index = index;
            }
        }

        public WALL_SPRITE_TYPE WallSpriteType { get; protected set; }
        public MapUtil.Point MapScale { get; protected set; }

        /// <summary>
        /// Holds one completion flag per texture slot: five groups (load, wall, roof, load_effect,
        /// roof_effect) with MAX_TEX_NUM slots each.
        /// </summary>
        protected bool[] isLoadMapTextureArray;

        protected UnityEngine.Object floorResource;
        protected UnityEngine.Object obstacleResource;

        /// <summary>
        /// Gives the number of slots per texture group, so image keys are tried with the suffixes
        /// [0] through [6].
        /// </summary>
        protected readonly int MAX_TEX_NUM = 7;
        public readonly string[] MapTextureKeyArray = { "load", "wall", "roof" };

        public MapPiece<T>.PieceTypeAstar[,] MapAstar;

        public Dictionary<string, MapNetworkManager<T>.TextureContainer> MapTextureDic { get; protected set; }

        private readonly string startGoalShaderName = "QuestMap/FloorAdditive";

        public Dictionary<string, MapPiece<T>> MapPieceDic { get; private set; }
        public MapPiece<T>[,] MapPieceArray;

        public static readonly int PIECE_SIZE = 60;

        public static readonly float UNSEARCH_PIECE_COLOR = 0.5f;
        public static readonly Color MINIMAP_START_COLOR = new Color32(113, 214, 255, 255);
        public static readonly Color MINIMAP_ENEMY_COLOR = new Color32(255, 0, 0, 255);
        public static readonly Color MINIMAP_ALLY_COLOR = new Color32(255, 255, 255, 255);
        public static readonly Color MINIMAP_CONTAINER_COLOR = new Color32(255, 255, 0, 255);

        public static readonly Color MINIMAP_UNSEARCH_COLOR = new Color32(128, 128, 128, 255);
        public static readonly Color MINIMAP_SEARCH_COLOR = new Color32(196, 196, 196, 255);
        public static readonly float MINIMAP_OBJ_OFFSET = 5f;

        public override void Initialize(T mapManager)
        {
            base.Initialize(mapManager);

            // The 5 matches the five groups in LoadMapTexture, giving 35 flags that all start
            // false.
            this.isLoadMapTextureArray = new bool[this.MAX_TEX_NUM * 5];

            System.Collections.IDictionary InitValue = mapManager.MapParams.VariableDic;

            if (InitValue.Contains("wall_sprite_type"))
            {
                // The value is converted through its string form, so a non-numeric value throws
                // FormatException. An integer outside the enum's range is stored without error.
                this.WallSpriteType = (WALL_SPRITE_TYPE)Convert.ToInt32(InitValue["wall_sprite_type"].ToString());
            }
            if (InitValue.Contains("map_scale_x") && InitValue.Contains("map_scale_y"))
            {
                // Both sizes are stored one larger than the configured values. For example,
                // map_scale_x 9 and map_scale_y 4 give a MapScale of 10 by 5.
                this.MapScale = new MapUtil.Point(Convert.ToInt32(InitValue["map_scale_x"].ToString()) + 1, Convert.ToInt32(InitValue["map_scale_y"].ToString()) + 1);
            }

            // The A* grid takes its dimensions from MapScale, so the scale must be read first.
            this.MapAstar = new MapPiece<T>.PieceTypeAstar[MapScale.x, MapScale.y];
            this.SetWeather();
        }

        protected void LoadMapTexture()
        {
            this.MapTextureDic = new Dictionary<string, MapNetworkManager<T>.TextureContainer>();

            System.Collections.IDictionary ImageDic = mapManager.MapParams.ImageDic;

            // Maps each ImageDic key prefix to the prefix of the name that its texture is stored
            // under in MapTextureDic.
            Dictionary<string, string> keyAndFileNameDic = new Dictionary<string, string>();
            keyAndFileNameDic.Add("load_img_id", "load");
            keyAndFileNameDic.Add("barrier_wall", "wall");
            keyAndFileNameDic.Add("barrier_roof", "roof");
            keyAndFileNameDic.Add("load_scroll", "load_effect");
            keyAndFileNameDic.Add("roof_scroll", "roof_effect");

            // Gives each texture name its group number. A flag index is slot + MAX_TEX_NUM *
            // group, so wall slot 3 gives 3 + 7 * 1 = 10.
            Dictionary<string, int> fileNameByIndexStart = new Dictionary<string, int>();
            fileNameByIndexStart.Add("load", 0);
            fileNameByIndexStart.Add("wall", 1);
            fileNameByIndexStart.Add("roof", 2);
            fileNameByIndexStart.Add("load_effect", 3);
            fileNameByIndexStart.Add("roof_effect", 4);

            // Groups the slots by image value, so each distinct image is downloaded once even when
            // several slots name it.
            Dictionary<string, List<LoadMapContainer>> loadImageDic = new Dictionary<string, List<LoadMapContainer>>();

            foreach (var pairValue in keyAndFileNameDic)
            {
                for (int i = 0; i < this.MAX_TEX_NUM; i++)
                {
                    // For example, "barrier_wall[2]" is looked up in ImageDic and stored as
                    // "wall2".
                    string mapKey = pairValue.Key + "[" + i + "]";
                    string fileKey = pairValue.Value + i;

                    // A missing key is flagged as done with no texture added, so slots the map
                    // does not define cannot hold IsLoadImageComplete at false.
                    if (!ImageDic.Contains(mapKey))
                    {
                        this.isLoadMapTextureArray[i + this.MAX_TEX_NUM * fileNameByIndexStart[pairValue.Value]] = true;
                        Debug.LogWarning("LoadMapTexture Key Missing. key : " + mapKey);
                        continue;
                    }

                    string mapValue = ImageDic[mapKey].ToString();

                    // Further slots that name an image already seen join that image's list instead
                    // of starting another download.
                    if (loadImageDic.ContainsKey(mapValue))
                    {

                        LoadMapContainer container = new LoadMapContainer(mapKey, fileKey, i + this.MAX_TEX_NUM * fileNameByIndexStart[pairValue.Value]);
                        loadImageDic[mapValue].Add(container);
                    }
                    else
                    {
                        List<LoadMapContainer>
                        containerList = new List<LoadMapContainer>();

                        LoadMapContainer container = new LoadMapContainer(mapKey, fileKey, i + this.MAX_TEX_NUM * fileNameByIndexStart[pairValue.Value]);
                        containerList.Add(container);

                        loadImageDic.Add(mapValue, containerList);
                    }
                }
            }

            foreach (var loadInfoDicValue in loadImageDic)
            {
                // The download is requested with the first slot's ImageDic key, such as
                // "load_img_id[0]", in the same way MapBackground.SetTexture passes a key name.
                string key = new string(loadInfoDicValue.Value[0].Key.ToCharArray());
                // The callback captures this local to reach the list of slots for its image.
                System.Collections.Generic.KeyValuePair<string, List<LoadMapContainer>> pairTemp = loadInfoDicValue;


                // Each download runs as a coroutine, and its callback fills MapTextureDic and the
                // flags later. Code reading the textures therefore has to wait until
                // IsLoadImageComplete returns true.
                this.StartCoroutine(this.mapManager.MapNetworkManager.LoadImage(key, delegate (Texture2D tex)
                {
                    if (tex != null)
                    {
                        foreach (LoadMapContainer container in pairTemp.Value)
                        {
                            int index = 0;

                            index = container.Index;

                            isLoadMapTextureArray[index] = true;
                            // Every slot sharing the image gets its own entry, such as "load0" and
                            // "roof2", and all of them point at the same Texture2D.
                            MapTextureDic.Add(container.Value, new MapNetworkManager<T>.TextureContainer(MapNetworkManager<T>.TextureContainer.Status.Success, tex));
                        }
                    }
                    else
                    {
                        foreach (LoadMapContainer container in pairTemp.Value)
                        {
                            int index = 0;

                            index = container.Index;

                            isLoadMapTextureArray[index] = true;
                            // When a download fails, each slot is still flagged as done and stored
                            // with a null texture, so loading finishes instead of waiting forever.
                            MapTextureDic.Add(container.Value, new MapNetworkManager<T>.TextureContainer(MapNetworkManager<T>.TextureContainer.Status.Success, null));
                        }
                        
                        Debug.LogWarning(key + " is null in LoadMapTexture.");
                    }
                }));
            }
        }

        /// <summary>
        /// Chooses an effect from the WeatherType string; any value that matches no case adds no
        /// effect.
        /// </summary>
        public void SetWeather()
        {
            switch (mapManager.MapParams.WeatherType)
            {
                case "snow_storm":
                {
                    GameObject weather;
                    // A strength prefab is loaded only when the strength is above zero and below
                    // the length of WeatherStrengthValue. For example, strength 2 with four values
                    // loads "SnowStorm2", while strength 0 loads nothing.
                    if (mapManager.MapParams.WeatherStrength > 0 && mapManager.MapParams.WeatherStrengthValue.GetLength(0) > mapManager.MapParams.WeatherStrength)
                    {
                        weather = Instantiate(Resources.Load("Prefab/QuestMap/Effect/SnowStorm" + mapManager.MapParams.WeatherStrength)) as GameObject;
                        // Parenting to the map camera keeps the effect fixed in view, at a set
                        // local offset and rotation.
                        weather.transform.SetParent(mapManager.MapCamera.transform);
                        weather.transform.localPosition = new Vector3(350.0f, 0.0f, -500.0f);
                        weather.transform.localRotation = new Quaternion(0.0f, 0.7f, 0.0f, -0.7f);
                    }
                    break;
                }
                case "sand_storm":
                {
                    GameObject weather;
                    if (mapManager.MapParams.WeatherStrength > 0 && mapManager.MapParams.WeatherStrengthValue.GetLength(0) > mapManager.MapParams.WeatherStrength)
                    {
                        weather = Instantiate(Resources.Load("Prefab/QuestMap/Effect/SandStorm" + mapManager.MapParams.WeatherStrength)) as GameObject;
                        // Uses the same strength check, parent, offset and rotation as the snow
                        // storm.
                        weather.transform.SetParent(mapManager.MapCamera.transform);
                        weather.transform.localPosition = new Vector3(350.0f, 0.0f, -500.0f);
                        weather.transform.localRotation = new Quaternion(0.0f, 0.7f, 0.0f, -0.7f);
                    }
                    break;
                }
                case "sunshine":
                {
                    mapManager.MapUiManager.SunShine.enabled = true;
                    Color32 temp = mapManager.MapUiManager.SunShine.color;
                    // The overlay's alpha is taken from WeatherStrengthValue at the strength
                    // index. A zero or out-of-range strength leaves the overlay enabled but with
                    // alpha 0.
                    if (mapManager.MapParams.WeatherStrength > 0 && mapManager.MapParams.WeatherStrengthValue.GetLength(0) > mapManager.MapParams.WeatherStrength)
                    {
                        mapManager.MapUiManager.SunShine.color = new Color32(temp.r, temp.g, temp.b, mapManager.MapParams.WeatherStrengthValue[mapManager.MapParams.WeatherStrength]);
                    }
                    else
                    {
                        mapManager.MapUiManager.SunShine.color = new Color32(temp.r, temp.g, temp.b, 0);
                    }
                    break;
                }
                case "sunset":
                {
                    mapManager.MapUiManager.SunSet.enabled = true;
                    Color32 temp = mapManager.MapUiManager.SunSet.color;
                    // Sunset follows the same alpha rule as sunshine, applied to the SunSet
                    // overlay.
                    if (mapManager.MapParams.WeatherStrength > 0 && mapManager.MapParams.WeatherStrengthValue.GetLength(0) > mapManager.MapParams.WeatherStrength)
                    {
                        mapManager.MapUiManager.SunSet.color = new Color32(temp.r, temp.g, temp.b, mapManager.MapParams.WeatherStrengthValue[mapManager.MapParams.WeatherStrength]);
                    }
                    else
                    {
                        mapManager.MapUiManager.SunSet.color = new Color32(temp.r, temp.g, temp.b, 0);
                    }
                    break;
                }
                case "night":
                {
                    // Night only enables the two overlays and has no strength handling.
                    mapManager.MapUiManager.NightFront.enabled = true;
                    mapManager.MapUiManager.NightBack.enabled = true;
                    break;
                }
                case "rain":
                {
                    GameObject weather;
                    // Rain ignores strength and always loads one prefab at one fixed offset.
                    weather = Instantiate(Resources.Load("Prefab/QuestMap/Effect/Rain")) as GameObject;
                    weather.transform.SetParent(mapManager.MapCamera.transform);
                    weather.transform.localPosition = new Vector3(0.0f, 170.0f, -450.0f);
                    break;
                }
                case "rainnight":
                {
                    // This case combines the night overlays with the rain effect.
                    mapManager.MapUiManager.NightFront.enabled = true;
                    mapManager.MapUiManager.NightBack.enabled = true;
                    GameObject weather;
                    weather = Instantiate(Resources.Load("Prefab/QuestMap/Effect/Rain")) as GameObject;
                    weather.transform.SetParent(mapManager.MapCamera.transform);
                    weather.transform.localPosition = new Vector3(0.0f, 170.0f, -450.0f);
                    break;
                }
            }
        }

        public void ApplyMapTexture()
        {
            int length1 = this.MapPieceArray.GetLength(0);
            int length2 = this.MapPieceArray.GetLength(1);

            // Walks both dimensions of MapPieceArray and skips null cells, which hold no piece.
            for (int i = 0; i < length1; i++)
            {
                for (int j = 0; j < length2; j++)
                {
                    if (this.MapPieceArray[i, j] != null)
                    {
                        this.MapPieceArray[i, j].ApplyMapTexture();
                    }
                }
            }
        }

        /// <summary>
        /// Every flag is set either by a missing key or by a finished download. If LoadMapTexture
        /// is never called after Initialize, the flags stay false and this keeps returning false.
        /// </summary>
        public bool IsLoadImageComplete()
        {
            foreach (bool loadComplete in this.isLoadMapTextureArray)
            {
                if (!loadComplete)
                    return false;
            }

            return true;
        }

        public abstract bool isExistMapObject(MapUtil.Point point);
        public abstract MapPiece<T> GetMapPiece(MapUtil.Point point);
        public abstract MapPiece<T>[,] GetMapPieceArray();
    }
}
