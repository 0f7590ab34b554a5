using UnityEngine;
using Utils;
using SyraniaSports;

public class SaveGameManager 
{
    #region Cloud Save
    public void FetchCloudSave()
    {
    }
    #endregion Cloud Save

}
