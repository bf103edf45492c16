using UnityEngine;

public class GoldScript : MonoBehaviour {
	private int currentGold;
	public int startingGold = 1000000;
	public int goldPerEnemy = 1000;
	// Use this for initialization
	void Start () {
		guiText.material.color = Color.gray;
		currentGold = startingGold;
	}
	
	// Update is called once per frame
	void Update () {
		guiText.text = currentGold + " Gold Left";
	}
	
	public bool Withdraw(int amtGold) {
		// Withdrawal fails without change if it would take the balance below zero.
		if(amtGold <= currentGold) {
			currentGold -= amtGold;
			return true;
		}
		return false;
	}
	public void Deposit() {
		// Each kill adds a flat goldPerEnemy.
		currentGold += goldPerEnemy;
	}
}
