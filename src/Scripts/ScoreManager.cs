/*
 * Keeps the current run's score, star status and coin balance on a scene-persistent component, and
 * passes changes to GameData and GUIRoot. LevelWin sets the status to 1, then Multiply raises it
 * to 2 or 3 by comparing the score with two borders, where a lower score is better. A first
 * three-star result grants a coin. Reset and FailScore clear the per-level values.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
	private static ScoreManager _instance;
	public static ScoreManager Instance
	{
		get {
			if (_instance == null) {
				_instance = FindObjectOfType(typeof(ScoreManager)) as ScoreManager;
			}
			return _instance;
		}
	}

	private int _currentScore;
	private int _multipliedScore;
	private int _levelStatus;
	public int CurrentScore{		
		get {
			return _currentScore;
		}
		set {
			_currentScore = value;
		}
	}
	
	public int TotalScore{		
		get {
			return _currentScore;
		}
	}

	public int LevelStatus
	{
		get {
			return _levelStatus;
		}
		set {
			_levelStatus = value;
		}
	}
	
	private int _coins = 0;
	public int Coins
	{
		get {
			return _coins;
		}
		set {
			int t_oldCoins = _coins;
			_coins = value;
			
			// Any decrease counts as one use, whatever the amount.
			if(_coins < t_oldCoins){
				_coinsUsed++;
			}			
		}
	}

	
	private int _coinsUsed = 0;
	public int CoinsUsed
	{
		get {
			return _coinsUsed;
		}
	}
	
	public bool ShowCoin = true;
	
	void Awake(){
		DontDestroyOnLoad(this.gameObject);
	}
	
	public void Init(){
		Debug.Log("ScoreManager Init");
	}	
	
	public void InitCoins()
	{
		_coins = SettingsManager.Instance.DefaultCoins;	
	}
	
	public void IncreaseCoins(int num){
		
		// Only a balance already at 999 or more blocks the add. For example, 998 plus 5 gives
		// 1003.
		if(_coins >= 999){
			return;
		}
		
		_coins = _coins + num;
		GameData.Instance.WriteCoins();
		GUIRoot.Instance.UpdateCoins();
	}
	
	public void MaxCoins(){
		_coins = 999;
		GameData.Instance.WriteCoins();
	}
	
	private TextMesh tempTries;
	private TextMesh tempScore;
			
	public void Reset(){
				
		
		Debug.Log("GameManager.CurrentLevel "+GameManager.CurrentLevel);
		_currentScore = 0;		
		_levelStatus = 0;				
		_coinsUsed = 0;	
		ShowCoin = true;
		
		_multipliedScore = 0;
		
		UpdateStatus();
		UpdateStars();
	}

	private void UpdateStatus(){
		
		if(_levelStatus == -1){
			_levelStatus = 0;
		}
			
		UpdateStars();
	}
	
	public void Multiply(){
		
		// Index 0 is the two-star border and index 1 the three-star border. With borders [20,10],
		// a score of 8 gives 3, 15 gives 2, and 25 keeps the status at 1.
		int t2Star = SettingsManager.Instance.GetStarBorder()[0];
		int t3Star = SettingsManager.Instance.GetStarBorder()[1];

		if(TotalScore <= t3Star){
			_levelStatus = 3;
			
			// The coin is granted only if this level's stored stars are not already 3. ShowCoin
			// records which case applied.
			if(GameData.Instance.LevelStars[GameManager.CurrentLevel]!=3){
							
				IncreaseCoins(1);
				ShowCoin = true;
			}else{
				ShowCoin = false;
			}
			
		}else if(TotalScore <= t2Star){
			_levelStatus = 2;
		}
				
		UpdateStatus();
	}

	public void FailScore(){
		_currentScore = 0;
		_multipliedScore = 0;
		
		GameData.Instance.UpdateScore();
	}
	
	public void LevelWin(){
		_levelStatus = 1;
		Multiply();	
		UpdateScore();
	}
		
	public void UpdateScore(){
		 GameData.Instance.UpdateScore();
	}

	public void UpdateStars(){
		 GameData.Instance.UpdateStars();
	}
}
