using Networking;
using System;
using System.Threading;
using UnityEngine;


/// <summary>
/// Supplies a clock based on NTP that keeps counting from device uptime between polls and across
/// app runs via saved player data.
/// </summary>
public class TimeManager
{
    private DateTime _lastServerTime;
    private bool _timeInitialized;
    private long _lastSuccessfulNetworkTimePoll;
    private GameManager _gman;
    private Thread _ntpThread;
    private object _lock = new object();

    public TimeManager(GameManager gman){
        Debug.Log("TimeManager created");
        _gman = gman;

        // Polling runs on its own thread so network waits never block the main thread.
        _ntpThread = new Thread(this.PollTimeServer);
        _ntpThread.Start();
    }

    public void Destroy()
    {
        _ntpThread.Abort();
    }

    #region Getters
	public DateTime GetServerTime() {
        //This function is never expected to fail (will only fail if device is restarted and no internet is found)
		DateTime result = DateTime.MinValue;

		long currentTicks = GetUptimeInMillis ();

        if (!this._lastServerTime.Equals(DateTime.MinValue))
        {
			lock(this._lock)
            {
				// Last NTP time plus uptime elapsed since that poll. Example: polled at uptime
				// 10000 ms, now 25000 ms, gives server time + 15 s.
				result = this._lastServerTime.AddMilliseconds (currentTicks - this._lastSuccessfulNetworkTimePoll);
			}

			// Saved so a later run without network can still extrapolate from this pair.
			this._gman.PlayerData.networkDateTimeReference = result;
			this._gman.PlayerData.processorTimeReference = currentTicks;

            return result;
        }
        else
        {
            // No internet, try to use the internal clock from saved values...
			//If internet is not available and user has restarted device, last network timestamp and processor time will be lost
			if(this._gman.PlayerData.networkDateTimeReference == DateTime.MinValue || this._gman.PlayerData.processorTimeReference > currentTicks)
            {
                //Time has been lost because device was turned off, so we can't really tell the time
				Debug.Log ("NTP manager: Device restarted, time reference lost");
                return DateTime.MinValue;
            }

            result = this._gman.PlayerData.networkDateTimeReference.AddMilliseconds(currentTicks - this._gman.PlayerData.processorTimeReference);
            this._gman.PlayerData.networkDateTimeReference = result;
            this._gman.PlayerData.processorTimeReference = currentTicks;

            return result;
        }
	}

	/// <summary>
	/// Falls back to the device clock only when no server-based time can be derived.
	/// </summary>
	public DateTime GetServerOrDeviceTime()
	{
		DateTime serverTime = GetServerTime ();
		if (serverTime.Equals (DateTime.MinValue)) {
			serverTime = DateTime.Now;
		}
		return serverTime;
	}

    #endregion Getters        

        
    #region Thread function
    /// <summary>
    /// Polls every 60 s after a success and every 3 s after a failure, until the thread is aborted.
    /// </summary>
    private void PollTimeServer() {
            while (true)
            {
				DateTime realTime = NtpClient.GetNetworkTime();
				if (!realTime.Equals(System.DateTime.MinValue)) {
					lock(this._lock) {
						this._lastSuccessfulNetworkTimePoll = this.GetUptimeInMillis();
						this._lastServerTime = realTime;
					}

					//Time received, poll again later
                    Thread.Sleep(60 * 1000);
                } else {
					//NTP poll failed, keep polling but faster
                    Thread.Sleep(3 * 1000);
				}
            }
        }
    #endregion Thread function


    //returns milliseconds since last restart.
    private long GetUptimeInMillis()
    {
        // Unlike TickCount, which wraps after 24.9 days, this 64-bit count does not wrap.
        return System.Diagnostics.Stopwatch.GetTimestamp() / (System.Diagnostics.Stopwatch.Frequency / 1000);
    }
}
