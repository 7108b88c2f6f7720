using PbCore;

namespace PbApplication
{
  /// <summary>
  /// テンポラリプロジェクトコマンド
  /// </summary>
  public class TempProjectParameterCommand : ICommandLineCmd
  {
    /// <summary>
    /// テンポラリプロジェクトパラメータ
    /// </summary>
    private TempProjectParameter m_Parameter;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="param"></param>
    public TempProjectParameterCommand(TempProjectParameter param)
    {
      // The parameter is stored as given; a null is not rejected here.
      m_Parameter = param;
    }

    #region ICommandLineCmd メンバ

    /// <summary>
    /// パラメータプロパティ
    /// </summary>
    public ICommandLineParameter Parameter
    {
      get { return m_Parameter; }
    }

    /// <summary>
    /// コマンドオプションプロパティ
    /// </summary>
    public CommandOption CommandOption
    {
      // This fixed option ties the command to the temporary-project switch, whatever the parameter
      // holds.
      get { return CommandOption.TempProject; }
    }
    #endregion
  }
}
