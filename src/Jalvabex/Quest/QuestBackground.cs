using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Jalvabex.Quest
{
	public class QuestBackground : MonoBehaviour
	{
		#region Field
		static QuestBackground instance;

		[SerializeField]
		RawImage rawImage;

		[SerializeField]
		Texture defaultTexture;

		Consts.Planet.PlanetType planet;
		#endregion Field

		#region Property
		public int Planet
		{
			set { planet = ( Consts.Planet.PlanetType )value; }
		}

		public bool ForceDownload
		{
			private get;
			set;
		}

		public string Path
		{
			private get;
			set;
		}
		#endregion Property

		#region Public
		/// <summary>
		/// Reads the static instance without a null check, so a QuestBackground must have run Awake
		/// before this is called. A set planet's bundled texture is used unless a download is forced;
		/// otherwise the Path URL is fetched, and a failed fetch or unset Path falls back to
		/// defaultTexture.
		/// </summary>
		public static IEnumerator ApplyBackgroundTexture()
		{
            Texture texture = null;

			if( Consts.Planet.TexturePath.ContainsKey( instance.planet ) && ( instance.planet != Consts.Planet.PlanetType.Undefined ) && ( !instance.ForceDownload ) )
			{
				// プラネット指定
				texture = Resources.Load<Texture>( Consts.Planet.TexturePath[instance.planet] );

            } else if( !string.IsNullOrEmpty( instance.Path ) )
            {
				// URLが受け取れた場合
                Core.NetworkManager.RequestHttp( instance.Path, instance.Path, null, 60 );

                // Poll each frame while the request is in the Access state; any other status apart
                // from Finished counts as failure.
                while ( true )
                {
                    var status = Core.NetworkManager.CheckWwwAccessMode( instance.Path );
                    if ( status == Core.NetworkManager.Status.Finished )
                    {
                        texture = Core.NetworkManager.GetWwwData( instance.Path ).texture;
                        break;
                    } else if ( status != Core.NetworkManager.Status.Access )
                    {
                        texture = null;
                        break;
                    }

                    yield return null;
                }

            }

			// プラネット指定も無く通信に失敗した場合はデフォルトテクスチャ
			if( texture == null )
			{
				texture =  instance.defaultTexture;
			}

			instance.rawImage.texture = texture;
		}
		#endregion Public

		#region UnityEvent
		void Awake()
		{
			// A second QuestBackground destroys the GameObject of the one already registered and
			// registers itself in its place.
			if( instance != null )
			{
				Destroy( instance.gameObject );
			}

			instance = this;

			planet = Consts.Planet.PlanetType.Undefined;
		}

		void Start()
		{
			if( ( rawImage == null ) || ( defaultTexture == null ) )
			{
				return;
			}
		}

		void OnDestroy()
		{
			if( this == instance )
			{
				instance = null;
			}
		}
		#endregion UnityEvent
	}
}
