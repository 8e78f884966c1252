using UltimateSurvival;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Unity ScriptableObject holding one store entry: four integer stats, a currency type and a price.
/// </summary>
public class StoreData : ScriptableObject {
	public string IconName;
    public int Power;
    public int Accuracy;
    public int Distance;
    public int Ammunition;
	public CurrencyType Currency;
    public int Price;
}
