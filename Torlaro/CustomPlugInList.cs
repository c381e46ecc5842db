/*
 * Caches custom plug-in records fetched from the UI API, loading once on demand and refilling on
 * Reload. GetSelected loads if needed; file-info lookup reads only rows already cached. An API
 * must be set by constructor or SetApi before loading.
 */
using System;
using System.Data;
using Mesa;
using MesaUtilities;

public class CustomPlugInList
{
  private DataSet _dsCustomPlugInInfo;
  private MesaApiUi _mesaApiUi;
  /// <summary>
  /// Guards Load so the API is queried once until Reload.
  /// </summary>
  private bool _bLoaded;

  public CustomPlugInList()
  {
    _mesaApiUi = null;
    _dsCustomPlugInInfo = new DataSet();
  }

  public CustomPlugInList(MesaApiUi mesaApiUi)
  {
    _mesaApiUi = mesaApiUi;
    _dsCustomPlugInInfo = new DataSet();
  }

  public void SetApi(MesaApiUi mesaApiUi)
  {
    _mesaApiUi = mesaApiUi;
  }

  public void Load()
  {
    if (_bLoaded)
    {
      return;
    }
    _mesaApiUi.GetCustomPlugInList(-1, ref _dsCustomPlugInInfo);
    _bLoaded = true;
  }

  public void Reload()
  {
    _dsCustomPlugInInfo.Clear();
    _mesaApiUi.GetCustomPlugInList(-1, ref _dsCustomPlugInInfo);
    _bLoaded = true;
  }

  public int GetSelected(int objectType)
  {
    if (!_bLoaded)
    {
      Load();
    }
    // The first row whose object type matches and is flagged default wins; no match gives -1.
    foreach (DataRow dataRow in _dsCustomPlugInInfo.Tables[0].Rows)
    {
      int num = (int)dataRow["objecttype"];
      if (num == objectType && (bool)dataRow["isdefault"])
        return (int)dataRow["id"];
    }
    return -1;
  }

  public bool GetCustomPlugInFileInfo(
    int customPlugInId,
    string plugInName,
    out Guid guidFile,
    out DateTime timeStamp)
  {
    guidFile = Guid.Empty;
    timeStamp = DateTime.MinValue;
    // Nothing loaded yet means no match, since this lookup never triggers Load.
    if (_dsCustomPlugInInfo.Tables.Count == 0)
    {
      return false;
    }
    foreach (DataRow dataRow in _dsCustomPlugInInfo.Tables[0].Rows)
    {
      // Names match regardless of trailing whitespace, so "Report  " equals "Report".
      if ((int)dataRow["id"] == customPlugInId && dataRow["pluginname"].ToString().TrimEnd(new char[0]) == plugInName.TrimEnd(new char[0]))
      {
        guidFile = MesaUtilsBase.ParseGuid(dataRow["filename"]);
        timeStamp = MesaUtilsBase.ParseDate(dataRow["lastupdate"]);
        return true;
      }
    }
    return false;
  }
}
