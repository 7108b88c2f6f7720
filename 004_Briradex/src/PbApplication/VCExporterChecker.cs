using PbCore;

namespace PbApplication
{
  /// <summary>
  /// VCE起動チェッカー
  /// </summary>
  public class VCExporterChecker : IAppChecker
  {
    /// <summary>
    /// チェック
    /// </summary>
    /// <returns>成功したかどうか</returns>
    public bool Check()
    {
      return (CheckVCEExist());
    }

    /// <summary>
    /// プロパティ
    /// </summary>
    public CheckerType CheckerType
    {
      get
      {
        return CheckerType.VCExporterChecker;
      }
    }


    /// <summary>
    /// VCE存在チェック
    /// </summary>
    /// <returns></returns>
    private bool CheckVCEExist()
    {
      // Only a configured path is checked; the file at that path is never looked for on disk.
      if (string.IsNullOrEmpty(PBEnvironment.VCExporterPath))
      {
        return false;
      }
      return true;
    }
  }
}
