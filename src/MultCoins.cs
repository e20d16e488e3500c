using UnityEngine;

/// <summary>
/// A stack of coins lying in the level. A local player who touches it gets its coins into the room's
/// "<viewID>Coins"; the player who dropped it must wait a short while. With ToughCoins a pickup adds
/// a stack of bigger, stronger shots for a while.
/// </summary>
public class MultCoins : MonoBehaviour
{
	public int CoinCount = 1;
	public int OnlyForPlayerID = -1;
	public int DroppedByPlayerID = -1;
	public bool IsPickedUp;

	private PhotonView _PhotonView;
	private Transform _Transform;
	private float DropTimer;

	// Seconds the ToughCoins stacks last after the last pickup.
	const float ToughCoinsTime = 3f;

	void Awake()
	{
		_PhotonView = GetComponent<PhotonView>();
		_Transform = transform;

		if(_PhotonView.instantiationData != null)
		{
			foreach(object obj in _PhotonView.instantiationData)
			{
				string _Option = obj as string;
				if(_Option == null)
				{
					continue;
				}
				if(_Option.StartsWith("CoinCount:"))
				{
					CoinCount = int.Parse(_Option.Split(':')[1]);
				}
				if(_Option.StartsWith("OnlyForPlayerID:"))
				{
					OnlyForPlayerID = int.Parse(_Option.Split(':')[1]);
				}
				if(_Option.StartsWith("DroppedByPlayerID:"))
				{
					DroppedByPlayerID = int.Parse(_Option.Split(':')[1]);
					DropTimer = 2f;
				}
			}
		}

		LevelMaster.LevelObjects.Add(gameObject);
	}

	[PunRPC]
	void AddCoins(int _Coins)
	{
		CoinCount += _Coins;
		DropTimer = 2f;
	}

	void Update()
	{
		DropTimer -= Time.deltaTime;

		if(IsPickedUp)
		{
			return;
		}

		foreach(MyFunctions.PlayerComponents _Comp in MainNetwork.PlayersComponents)
		{
			int _ViewID = _Comp._PhotonView.viewID;
			if(_Comp._PhotonView.isMine && Vector2.Distance(_Comp._Transform.position, _Transform.position) < 1.5f && Mathf.Abs(_Comp._Transform.position.z - _Transform.position.z) < 5f
			   && (OnlyForPlayerID == -1 || OnlyForPlayerID == _ViewID) && (DroppedByPlayerID != _ViewID || DropTimer <= 0f))
			{
				IsPickedUp = true;

				ExitGames.Client.Photon.Hashtable _Hashtable = new ExitGames.Client.Photon.Hashtable();
				_Hashtable.Add(_ViewID + "Coins", (int)PhotonNetwork.room.CustomProperties[_ViewID + "Coins"] + CoinCount);
				PhotonNetwork.room.SetCustomProperties(_Hashtable);

				MainNetwork.GameOverStats("CoinsCollected", CoinCount);

				if(_Comp._Player._PlayerStats.ToughCoins)
				{
					_Comp._Player.ToughCoinsStacks++;
					_Comp._Player.ToughCoinsTimer = ToughCoinsTime;
					_Comp._Player._PlayerStats.SetStats(false);
				}

				PhotonNetwork.Destroy(gameObject);
				break;
			}
		}
	}
}
