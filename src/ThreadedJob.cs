/*
 * Base class for background work: subclasses override ThreadFunction, and the main thread polls
 * Update, or yields on WaitFor, until JobDone is set. The flag is read and written under a private
 * lock object.
 */
using UnityEngine;
using System.Collections;
 
using System.Threading;
 
public class ThreadedJob
{
	private bool _jobDone = false;
	public bool JobDone{
		get{
			bool tmp;
			lock(_lockHandle){
				tmp = _jobDone;
			}
			return tmp;
		}
		set{
			lock(_lockHandle){
				_jobDone = value;
			}
		}
	}
    private Thread _thread; 
    private object _lockHandle = new object();
	
    public virtual void Start()
    {
        _thread = new Thread(Run);
        _thread.Start();
    }
	
	/// <summary>
	/// Only valid after Start, which creates the thread.
	/// </summary>
	public virtual void Abort(){
		_thread.Abort();
	}
 
    protected virtual void ThreadFunction() 
	{
		
	}
 
	protected virtual void OnFinished() {}
 
	public virtual bool Update() 
	{
		if (JobDone){
			// Runs on the polling thread, and again on every later poll once the job is done.
			OnFinished();
			return true;
		}
		return false;
	}
   
	public IEnumerator WaitFor(){
		while (!Update()){
			yield return null;
		}
	}

    private void Run() 
	{
        ThreadFunction();
        JobDone = true;
    }
}
