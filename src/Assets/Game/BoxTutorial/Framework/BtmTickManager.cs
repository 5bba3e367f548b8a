using UnityEngine;
using System.Collections.Generic;

// The tick channels of a level (BtmTickManagerSettings): each channel steps through NumTick ticks, one every
// tickTime seconds (or as its custom signal says), and the observers are notified whenever a channel ticks.
// A block on channel c reads the tick of its channel with TickId(c - 1).
public class BtmTickManager
{
	public const int NumTick = 4;

	protected BtmTickManagerSettings				m_settings;
	protected float									m_time			= 0.0f;
	protected int[]									m_lastTickIds;
	protected List<Observer<BtmTickManager>>		m_observers		= new List<Observer<BtmTickManager>>(10);

	public BtmTickManager(BtmLevel _level)
	{
		m_settings = _level.Main.GameplayTable.m_tickManagerSetting;
		int numChannel = (m_settings != null && m_settings.channelInfos != null) ? m_settings.channelInfos.Length : 0;
		m_lastTickIds = new int[numChannel];
		for (int i = 0; i < numChannel; ++i)
		{
			m_lastTickIds[i] = -1;
		}
	}

	public void RegisterObserver(Observer<BtmTickManager> _observer)
	{
		if (!m_observers.Contains(_observer))
		{
			m_observers.Add(_observer);
		}
	}

	public int TickId(int _channel)
	{
		BtmTickManagerSettings.ChannelInfo info = m_settings.channelInfos[_channel];
		float time = m_time + info.tickTimeOffset;
		int tick;
		if (info.useCustomSignal && info.customSignal != null)
		{
			tick = (int)System.Math.Floor(info.customSignal.Evaluate(time * info.customSignalTimeFactor + info.customSignalOffset));
		}
		else
		{
			tick = (int)System.Math.Floor(time / info.tickTime);
		}
		return (tick % NumTick + NumTick) % NumTick;
	}

	public void Update()
	{
		m_time += Time.deltaTime;

		bool bTicked = false;
		for (int i = 0; i < m_lastTickIds.Length; ++i)
		{
			int tickId = TickId(i);
			if (tickId != m_lastTickIds[i])
			{
				m_lastTickIds[i] = tickId;
				bTicked = true;
			}
		}

		if (bTicked)
		{
			for (int i = 0; i < m_observers.Count; ++i)
			{
				m_observers[i].Notify(this);
			}
		}
	}
}
