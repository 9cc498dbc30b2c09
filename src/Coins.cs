/*
 * Tracks a stage's coin collectables and their saved state. On NewStageLoaded it indexes every
 * Collectables in the scene by coinNumber, restores collected ones from HPlayerPrefs and reports
 * coin totals to Statistics. Coins touched in flight wait in m_upcoming after CoinCollected;
 * landing on a checkpoint collects and saves them, while a crash, checkpoint restart or stage
 * reset sends them back. Saved state is a comma-separated id list plus one flag per collected id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RENROREX;
using RENROREX.Signals;

public class Coins: MonoBehaviour, IChainListener 
{
	
	/// <summary>
	/// Gates the debug prints.
	/// </summary>
	private bool PRINTS = false;

	private Dictionary<int, GameObject> m_collectables = new Dictionary<int, GameObject>();
	private Dictionary<int, GameObject> m_upcoming = new Dictionary<int, GameObject>();
	
	/// <summary>
	/// A repeated id keeps the latest object instead of throwing.
	/// </summary>
	private void AddUpcomingCollectable(int id, GameObject collectable)
	{
		if(m_upcoming.ContainsKey(id))
		{
			m_upcoming[id] = collectable;
		}			
		else
		{
			m_upcoming.Add(id, collectable);
		}
	}
	
	private void ClearUpcomingCollectables(bool collected)
	{
		if (m_upcoming.Count == 0)
		{
			return;
		}
		
		foreach (var coin in m_upcoming.Values)
		{
			var col = coin.GetComponent<Collectables>();
			if (collected)
			{
				col.Collect();
			}
			else
			{
				col.ReturnCoin();
			}
		}
		
		// Only committed coins trigger a save; returned coins leave prefs unchanged.
		if (StageManager.Instance != null && collected)
		{
			SaveCollectables(StageManager.Instance.CurrentStage);
		}
		
		m_upcoming.Clear();
	}
		
	private void InitCollectables(string stageId)
	{		
		// Fresh dictionaries drop the objects of the previous stage.
		m_collectables = new Dictionary<int, GameObject>();
		m_upcoming = new Dictionary<int, GameObject>();
		
		
		var total = 0;
		var collected = 0;
		var loadedColl = LoadCollectables(stageId);
		
		if(PRINTS)
			print("loaded collectables count = " + loadedColl.Count);
		
		foreach (var coin in (UnityEngine.Object.FindObjectsOfType<Collectables>()))
		{
			var id = coin.coinNumber;
			if(m_collectables.ContainsKey(id)) {
				// Two objects sharing a coinNumber stop the stage setup.
				throw new UnityException("Collectable IDs are not unique (id = " + id + ")");
			}
			
			// Bolts are indexed and restored but left out of the coin totals.
			if(!coin.isBolt)
				total ++;
			
			m_collectables.Add(id, coin.gameObject);
			
			foreach (var lColl in loadedColl)
			{				
				// int.Parse throws if a saved id is not a number.
				if(int.Parse( lColl.CoinID ) == id)
				{
					if(lColl.IsCollected == true)
					{
						coin.Collect();
						
						if(!coin.isBolt)
						   collected ++;
					}
					
					break;
				}
			}			
		}
		
		Statistics stats = Statistics.Instance();
		if (stats != null)
		{
			stats.SetCoinStats(stageId, total, collected);
		}
	}
	
	private List<Coin> LoadCollectables(string prefID)
	{
		var key = string.Format("Stage{0}Coin", prefID);
		var coinIds = HPlayerPrefs.GetString(key + "_ids", string.Empty);
		
		if(PRINTS)
			print("loading " + key + "_ids = " + coinIds);
		
		// Nothing saved yet gives an empty list, so no coin is restored.
		if (coinIds.Length == 0) {
			return new List<Coin>();
		}
		
		var ids = coinIds.Split(',');
		var coins = new List<Coin>(ids.Length);
		foreach(var id in ids) {
			// A missing flag reads as 0, meaning not collected.
			var coin = new Coin(id, HPlayerPrefs.GetInt(key + "_" + id, 0) == 1 ? true : false);
			coins.Add(coin);
			if(PRINTS)
				print("loading " + key + "_" + id + " = " + coin.IsCollected);
		}
		
		return coins;
	}
	
	/// <summary>
	/// Writes only collected coins: with coins 3 and 7 collected on stage A it sets StageACoin_3
	/// and StageACoin_7 to 1 and StageACoin_ids to 3,7. Flags of other coins are not touched.
	/// </summary>
	private void SaveCollectables(string prefID)
	{
		var key = string.Format("Stage{0}Coin", prefID);
		var list = new List<string>();
		foreach (GameObject coin in m_collectables.Values)
		{
			Collectables collectableCoin = coin.GetComponent<Collectables> ();
			if (collectableCoin.IsCollected)
			{
				HPlayerPrefs.SetInt(key + "_" + collectableCoin.coinNumber, 1);
				if(PRINTS)
					print("saving " + key + "_" + collectableCoin.coinNumber + " = true");
	            
				list.Add(collectableCoin.coinNumber.ToString());
			}
		}
		
		if(PRINTS)
			print("saving " + key + "_ids = " + string.Join(",", list.ToArray()));
		
		HPlayerPrefs.SetString(key + "_ids", string.Join(",", list.ToArray()));
	}
		
	public void Listen<T> ( T message )
	{
		if(message is NewStageLoaded)
		{
			NewStageLoaded e = (message as NewStageLoaded);
			InitCollectables( e.Info.SceneName );
		}
		//Return all "uncollected" coins on screen back to place
		else if(message is PlaneCrashed || message is RestartFromCheckpoint || message is StageReset)
		{	
			ClearUpcomingCollectables(false);
		}
		else if(message is CoinCollected)
		{
			var msg = message as CoinCollected;
			AddUpcomingCollectable(msg.Coin.coinNumber, msg.Coin.gameObject);
		}
		else if(message is CheckpointLanded)
		{
			ClearUpcomingCollectables(true);
		}
		else if (message is PowerUpCollected)
		{
			// Bolts collect on contact, so their state is saved straight away.
			if (StageManager.Instance != null)
			{
				SaveCollectables(StageManager.Instance.CurrentStage);
			}
		}
	}
}
