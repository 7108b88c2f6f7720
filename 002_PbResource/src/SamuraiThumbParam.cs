namespace PbResource
{
    /// <summary>
    /// サムネイル生成リクエスト用パラメータのオプションの一覧
    /// </summary>
    public enum SamuraiThumbParam
    {
        /// <summary>
        /// 値無し
        /// </summary>
        None = 0,

        /// <summary>
        /// InPoint/OutPoint
        /// </summary>
        InPoint_OutPoint = 1,

        /// <summary>
        /// Index
        /// </summary>
        Index = 2,

        /// <summary>
        /// Inポイント/アウトポイントからIndexを制御
        /// </summary>
        InIndex_OutIndex = 3,

        /// <summary>
        /// チャプター(マークダイジェスト)のポイント一覧
        /// </summary>
        MarkDigest = 4,

        /// <summary>
        /// 自動生成するチャプター(マークダイジェスト)の表示個数
        /// </summary>
        MarkCount = 5,

        /// <summary>
        /// ドラッグ位置に表示するポイント
        /// </summary>
        Point = 6,

        /// <summary>
        /// 自動生成するチャプター(マークダイジェスト)の間隔(STEP)
        /// </summary>
        StepTime = 7,

        /// <summary>
        ///  全オプションの設定値
        /// </summary>
        All = 8,

    }

}
