// Stand-in for the native USnd helper plugin (USndPlugin): reports that no other app is playing audio.
public static class USndPlugin
{
	public static bool IsMusicPlaying()
	{
		return false;
	}

	public static bool IsOtherAudioPlaying()
	{
		return false;
	}
}
