using System.Collections.Generic;
using UnityEngine;

public class AssetManager : SingletonBase<AssetManager>
{

    public Sprite[] spriteReferences;
    private Dictionary<string, Sprite> spritesDictionary;

   
	/// <summary>
	/// Indexes sprites by asset name; duplicates keep the first and pause the editor.
	/// </summary>
	protected override void OnAwake()
    {
        Sprite[] array = spriteReferences;
        spritesDictionary = new Dictionary<string, Sprite>(array.Length);
		for(int i = 0;i< array.Length ;i++)
		{
			if(!spritesDictionary.ContainsKey(array[i].name))
			{
				spritesDictionary.Add(array[i].name, array[i]);
			}
			else
			{
				Debug.LogError("ERROR!: dictionary already has entry for " + array[i].name);
				Debug.Break();
			}
		}
    }

    public Sprite GetSprite (string spriteName)
    {
        // An unknown name throws KeyNotFoundException rather than returning null.
        return spritesDictionary [spriteName];
    }

}
