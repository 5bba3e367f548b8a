/*
 * Serializable per-channel tick timing: a period and offset, plus an optional custom
 * AnimationCurve signal with its own time factor and offset.
 */
using UnityEngine;

public class BtmTickManagerSettings : ScriptableObject
{
	[System.Serializable]
	public class ChannelInfo
	{
		public float 			tickTime = 1f;
		public float		 	tickTimeOffset;
		
		public bool				useCustomSignal;
		public AnimationCurve 	customSignal;

		public float			customSignalTimeFactor;
		public float			customSignalOffset;
	}
	
	public ChannelInfo[] channelInfos;
}
