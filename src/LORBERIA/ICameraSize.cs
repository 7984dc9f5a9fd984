namespace LORBERIA
{
  /// <summary> カメラサイズ取得用 </summary>
  public interface ICameraSize
  {
    /// <summary> カメラのアスペクト比 </summary>
    float CameraAspect { get; }

    /// <summary> カメラの幅情報  </summary>
    float CameraWidth { get; }

    /// <summary> カメラのサイズ情報 </summary>
    float CameraSize { get; }
  }
}
