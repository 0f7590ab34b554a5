/*
 * FetchCloudSave has an empty body, so calling it does nothing.
 */
using UnityEngine;
using Utils;

public class SaveGameManager 
{
    #region Cloud Save
    public void FetchCloudSave()
    {
    }
    #endregion Cloud Save

}
