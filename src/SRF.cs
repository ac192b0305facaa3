/// <summary>
/// システムの値
/// </summary>
public class SRF {
	/// <summary>
	/// 最後に選ばれた選択肢の番号 (Ask が書き込む)
	/// </summary>
	public static int SELECT = 0;
}
