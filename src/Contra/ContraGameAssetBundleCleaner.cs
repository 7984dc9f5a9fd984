using UnityEngine;
using LORBERIA;

namespace Contra {
	/// <summary>
	/// Contra Game Asset Bundle Cleaner.
	/// </summary>
	public class ContraGameAssetBundleCleaner : MonoBehaviour {
		/// <summary>
		/// Default time out seconds..
		/// </summary>
		private const float DEFAULT_TIMEOUT   = 600.0F;

		/// <summary>
		/// Default alert asset bundle size.
		/// </summary>
		private const float DEFAULT_ALERT_SIZE = 100000.0F;

		/// <summary>
		/// Resource manager.
		/// </summary>
		protected ResourceManager      m_resourceManager;

		/// <summary>
		/// Time counter.
		/// </summary>
		protected float                m_time;

		/// <summary>
		/// Time out seconds.
		/// </summary>
		protected float                m_timeout;

		/// <summary>
		/// The version no.
		/// </summary>
		protected int                  m_ver   = -1;

		// Static fields.
		private static bool            isFinished;
		private static string          error;
		private static GameObject      instance = null;

		/// <summary>
		/// Gets a value indicating whether this <see cref="ContraGameAssetBundleCleaner"/> is finished.
		/// </summary>
		/// <value><c>true</c> if is finished; otherwise, <c>false</c>.</value>
		public static bool IsFinished {
			get { return isFinished; }
		}

		/// <summary>
		/// Gets the error description.
		/// </summary>
		/// <value>The error.</value>
		public static string Error {
			get { return error; }
		}


		/// <summary>
		/// Create.
		/// </summary>
		public static GameObject Create( int ver = -1, float timeout = 0.0F, string name = null, GameObject parent = null ) {

			// Only one cleaner can exist at a time; a second call while one is running returns
			// null and does not restart it.
			if( instance != null ) {
				return null;
			}

			instance = new GameObject( name ?? typeof( ContraGameAssetBundleCleaner ).Name );
			if( parent != null ) {
				instance.transform.SetParent( parent.transform );
			}

			// Status is static so callers can still read it after the object has destroyed itself.
			isFinished = false;
			error = null;

			ContraGameAssetBundleCleaner cleaner = instance.AddComponent<ContraGameAssetBundleCleaner>();
			cleaner.m_ver = ver;
			// Zero or a negative value selects the default of 600 seconds.
			cleaner.m_timeout = ( timeout <= 0.0F ) ? DEFAULT_TIMEOUT : timeout;

			// Kept across scene loads so a scene change does not abort the download.
			DontDestroyOnLoad( instance );

			return instance;
		}


		/// <summary>
		/// View Start.
		/// </summary>
		void Start() {
			// Start runs after Create has assigned m_ver and m_timeout, so this setup sees the
			// requested values.
			m_time = 0.0F;

			// Create resource manager.
			m_resourceManager = new ResourceManager();

			// Initialize resource manager.
			ContraAssetBundle.InitializeResourceManager( m_resourceManager, m_ver );

			// Check cache.
			m_resourceManager.PrepareDownload();

			// Start download.
			foreach( ContraType.ASSET_BUNDLES.VERSION_INFO v in ContraType.ASSET_BUNDLES.VERSION_LIST ) {
				m_resourceManager.Download( v.PATH, OnDownloadFinished );
			}
		}

		/// <summary>
		/// View Update.
		/// </summary>
		void Update() {
			m_resourceManager.UpdateSystem();

			m_time += Time.deltaTime;
			// Checked before IsDone, so a download that ends on the same frame the timeout passes
			// is still reported as "Timeout.".
			if( m_time > m_timeout ) {
				Finish( "Timeout." );
				return;
			}

			if( m_resourceManager.IsDone == true ) {
				Finish( null );
			}
		}

		/// <summary>
		/// View Destroy.
		/// </summary>
		void OnDestroy() {
			// Destroyed by something other than Finish: this records "Aborted.", and Finish then
			// destroys the object again, which clears the instance on that second pass.
			if( isFinished == false ) {
				Finish( "Aborted." );
			} else {
				instance = null;
			}
		}

		/// <summary>
		/// Downloads finished callback.
		/// </summary>
		/// <param name="info">Info.</param>
		void OnDownloadFinished( ResourceManager.AssetBundleInfo info, int remainCount ) {
			// The first error ends the whole run; the remaining downloads are dropped when the
			// object is destroyed.
			if( info.isError == true ) {
				Finish( info.error );
				return;
			}
		}

		/// <summary>
		/// Finish process.
		/// </summary>
		/// <param name="message">Message.</param>
		void Finish( string message ) {
			isFinished = true;
			error      = message;
			// Destroying the object runs OnDestroy, which clears the instance so Create can be
			// called again.
			Destroy( gameObject );
		}
	}
}
