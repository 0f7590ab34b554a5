/*
 * Loads the sprites assigned in the inspector into a name-keyed dictionary on awake and returns
 * them by name.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetManager : SingletonBase<AssetManager>
{

    public Sprite[] spriteReferences;
    private Dictionary<string, Sprite> spritesDictionary;

   
	protected override void OnAwake()
    {
        spritesDictionary = new Dictionary<string, Sprite>(spriteReferences.Length);
		for(int i = 0;i< spriteReferences.Length ;i++)
		{
			// A duplicate name keeps the first sprite, logs an error and pauses the editor.
			if(!spritesDictionary.ContainsKey(spriteReferences[i].name))
			{
				spritesDictionary.Add(spriteReferences[i].name, spriteReferences[i]);
			}
			else
			{
				Debug.LogError("ERROR!: dictionary already has entry for " + spriteReferences[i].name);
				Debug.Break();
			}
		}
    }

    public Sprite GetSprite (string spriteName)
    {
        // An unknown name throws KeyNotFoundException.
        return spritesDictionary [spriteName];
    }

}
