/// <summary>
/// 武器のデータ (Unit.Weapon の要素)
/// </summary>
[System.Serializable]
public class WeaponData {
}
