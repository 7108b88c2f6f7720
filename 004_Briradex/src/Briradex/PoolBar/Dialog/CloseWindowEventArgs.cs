namespace Briradex.PoolBar.Dialog
{
    /// <summary>
    /// 关闭窗口后触发用户自定义事件
    /// </summary>
    public delegate void CloseWindowEventHandler();
}
