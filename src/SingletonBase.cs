using System;
using UnityEngine;

/// <summary>
/// When unity instantiates a scene, it will instantiate any Gameobject instances that have been saved in the scene AND that an instance of one of these will
/// only be created once the Unity instantiates the scene. Unity will run the Awake() of this script when the above conditions are satisifed. This is the way
/// that we create our singleton classes that will persist between different scenes as well as will be able to be instantiated within the scenes
/// from the editor. It is crucial that this does not follow the lazily instantiated singleton pattern because until a scene is instantiated we want
/// the singletons to start generating and running. This also reults in the singleton not having the constructor called immediately, instead a call to
/// instance() will have to be made to call instantiate it.
/// </summary>
public partial class SingletonBase<Type> : MonoBehaviour where Type : MonoBehaviour
{
    /// <summary>
    /// This enum forces the class to be instantiated in a certain way
    /// </summary>
    public enum CreationMethod
    {
        /// <summary>
        /// Each scene gets its own version of the class. Each of these versions are created only 
        /// once when the script is created and do not destroy on load.
        /// </summary>
        Duplicable,
        /// <summary>
        /// There is a single version of the class for every scene in the game. This instance of the class is created in the first 
        /// scene and never destroyed.
        /// </summary>
        Singleton,
        /// <summary>
        /// The script is being created in the scene code and should be added on every load of the scene.
        /// </summary>
        InLevel
    }

    public enum CreationTime
    {
        /// <summary>
        /// This instance is created in Awake()
        /// </summary>
        Awake,
        /// <summary>
        /// This instance is created in OnLevelWasLoaded()
        /// </summary>
        LoadLevel,
        /// <summary>
        /// This instance is by called Instance() and in order to allow this, Instance() must be called
        /// to begin the instantiation of the singleton.
        /// </summary>
        OnCall
    }
    public void SetCreationMethod(CreationMethod method)
    {
        _creationMethod = method;
    }

    public void SetCreationTime(CreationTime time)
    {
        _creationTime = time;
    }

    /// <summary>
    /// Forcing the static class to be instantiated from the inheriting class will not allow the same class to be created multiple times,
    /// whereas unity's instantiation method will allow multiple instances of the same class to be created
    /// </summary>
    private static Type _instance;

    public  WaitForSeconds wait { get; private set; }

    /// <summary>
    /// Only a Singleton survives scene loads. Subclasses overriding OnAwake must call base to keep
    /// that.
    /// </summary>
    protected virtual void OnAwake()
    {
        if (_creationMethod == CreationMethod.Singleton)
            DontDestroyOnLoad(this);
    }

    /// <summary>
    /// _creationTime defaults to Awake, its first member.
    /// </summary>
    protected CreationMethod _creationMethod = CreationMethod.Singleton;
    protected CreationTime _creationTime;

    //whenever an object is instantiated in the scene, awake will be called for each object
    protected virtual void Awake()
    {
        // Awake handles only CreationTime.Awake: Duplicable and InLevel go through
        // AddClassInstance, while Singleton keeps the first instance. LoadLevel is handled in
        // OnLevelWasLoaded. OnCall is handled in neither.
        if (_creationTime == CreationTime.Awake && ((_creationMethod == CreationMethod.Duplicable) || (_creationMethod == CreationMethod.InLevel)))
           AddClassInstance();
        else if (_creationTime == CreationTime.Awake && _creationMethod == CreationMethod.Singleton)
        {
            // The first instance survives scene loads and alone runs OnAwake; later copies destroy
            // their whole GameObject.
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }
            _instance = this as Type;
        }
        OnAwake();
        // A shared 0.5 second WaitForSeconds that coroutines can yield repeatedly without
        // allocating a new one.
        wait = new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Unity calls this after each scene load.
    /// </summary>
    protected virtual void OnLevelWasLoaded(int level)
    {
       if (_creationTime == CreationTime.LoadLevel && _creationMethod == CreationMethod.Duplicable)
          AddClassInstance();
       else if (_creationTime == CreationTime.LoadLevel && _creationMethod == CreationMethod.Singleton)
          AssociateClassWithSingleton();
       else if (_creationTime == CreationTime.LoadLevel && _creationMethod == CreationMethod.InLevel)
          ReAddClassInstance();
    }

    /// <summary>
    /// this method must be called before instance is called
    /// </summary>
    public virtual SingletonBase<Type> AddClassInstance()
    {
        // If more than one object of the concrete type exists, this GameObject is destroyed at
        // once, even when it was the first. Otherwise the single object becomes _instance.
        if (FindObjectsOfType(GetType()).Length > 1)
            DestroyImmediate(this.gameObject);
        else
            _instance = FindObjectOfType(GetType()) as Type;
        // Cast through object because Type is constrained only to MonoBehaviour.
        return (SingletonBase<Type>)(object)_instance;
    }
    /// <summary>
    /// if the class is in the scene contents already, then when that scene is loaded, awake of this class will not be called since the object is already
    /// in the scene, so this method has to be called, whereas if the object is loaded in the scene and then removed it will have to be re-added.
    /// </summary>
    public virtual SingletonBase<Type> ReAddClassInstance()
    {
        // The first call adopts the scene object. Later calls destroy this object, deactivating it
        // first so OnDisable runs before destruction.
        if (_instance == null)
            _instance = FindObjectOfType(GetType()) as Type;
        else
        {
            this.gameObject.SetActive(false);
            DestroyImmediate(this.gameObject);
        }

        return (SingletonBase<Type>)(object)_instance;
    }

    void AssociateClassWithSingleton()
    {
        if (_instance == null)
        {
            // Duplicates are found by tag. Only the first other GameObject with the same name is
            // destroyed, and this one becomes _instance.
            GameObject[] GOs = GameObject.FindGameObjectsWithTag(this.tag);
            if (GOs.Length > 1)
            {
                for (int i = 0; i < GOs.Length; ++i)
                {
                    if (GOs[i] != this.gameObject && GOs[i].name.Equals(this.gameObject.name))
                    {
                        Destroy(GOs[i]);
                        _instance = this as Type;
                        break;
                    }
                }
                if (_instance == null)
                {
                    _instance = FindObjectOfType(GetType()) as Type;
                }
            }
            else
                _instance = FindObjectOfType(GetType()) as Type;
        }
    }
}
