/*
 * Drives the battle result panel. When it is enabled it hides the attack and avoidance buttons,
 * fills the record, ticket image and win/lose text, and then reveals the base, time bonus, rank
 * bonus and money values one per second before playing a sound. The home button appears only after
 * this sequence; the change button appears only if the GameManager object reports a win. Ranking
 * battles show the entry's win/loss record, and other battles show the user's cumulative counts.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//リザルト画面の見た目管理するやつだったりしなかったり

public class ResultPanel : MonoBehaviour
{
	[SerializeField] Text KOsText = default;
	[SerializeField] Text PointText = default;
	[SerializeField] Text MoneyText = default;
	[SerializeField] Image TicketImage = default;
	[SerializeField] Text TicketText = default;
	[SerializeField] GameObject Ticket = default;
	[SerializeField] GameObject homeButton = default;
	[SerializeField] GameObject changeButton = default;
	[SerializeField] Text BasicNumText = default;
	[SerializeField] Text TimeBonusNumText = default;
	[SerializeField] Text RankBonusNumText = default;
	[SerializeField] Text ResultText = default;
	[SerializeField] GameObject attackButton = default;
	[SerializeField] GameObject avoidanceButton = default;

	private void OnEnable()
	{
		attackButton.SetActive(false);
		avoidanceButton.SetActive(false);
		// The home button's listener is added on every enable.
		homeButton.GetComponent<Button>().onClick.AddListener(() => SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("06_Home", 0.3f, false));
		StartCoroutine(OnEnabelResultPanel());
	}

	/// <summary>
	/// Every value comes from static fields on GameManager and GameData, so they must already be
	/// set when the panel is enabled. If BattleMode is neither Ranking nor NoRanking, the method
	/// goes straight to showing the buttons.
	/// </summary>
	private IEnumerator OnEnabelResultPanel()
	{
		if (GameData.BattleMode == BattleMode.Ranking)
		{
			KOsText.text = "戦績:" + GameData.EntryData.Win.ToString() + "勝" + GameData.EntryData.Lose.ToString() + "敗";
			// The two-digit format pads the enemy's prefecture id, so id 7 loads list_ticket07.
			TicketImage.sprite = Resources.Load("UI/09_PictureBook/list_ticket" + string.Format("{0:00}", GameData.EntryData_Enemy.PrefecturesId), typeof(Sprite)) as Sprite;
			// The win/lose label follows the ticket count: any nonzero ticket increment counts as
			// a win here.
			if( GameManager.ticketIncrement != 0 ){
				TicketText.text ="×"+ GameManager.ticketIncrement.ToString();
				ResultText.text = "勝ち";
			} else {
				TicketText.text ="獲得ならず";
				ResultText.text = "負け";
			}

			yield return new WaitForSeconds(1);
			BasicNumText.text = GameManager.basicIncrement.ToString();

			yield return new WaitForSeconds(1);
			TimeBonusNumText.text = GameManager.timeBonusIncrement.ToString();

			yield return new WaitForSeconds(1);
			RankBonusNumText.text = GameManager.rankBonusIncrement.ToString();

			yield return new WaitForSeconds(1);
			MoneyText.text = GameManager.moneyIncrement.ToString();

			yield return new WaitForSeconds(1);
			// The same sound plays whichever result was shown.
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("BattleWinSe");
		}
		if (GameData.BattleMode == BattleMode.NoRanking)
		{
			KOsText.text = "累計戦績:" + GameData.UserData.WinCount.ToString() + "勝" + GameData.UserData.LoseCount.ToString() + "敗";
			TicketImage.sprite = Resources.Load("UI/09_PictureBook/list_ticket" + string.Format("{0:00}", GameData.EntryData_Enemy.PrefecturesId), typeof(Sprite)) as Sprite;
			if( GameManager.ticketIncrement != 0 ){
				TicketText.text ="×"+ GameManager.ticketIncrement.ToString();
				ResultText.text = "勝ち";
			} else {
				TicketText.text ="獲得ならず";
				ResultText.text = "負け";
			}

			yield return new WaitForSeconds(1);
			BasicNumText.text = GameManager.basicIncrement.ToString();

			yield return new WaitForSeconds(1);
			TimeBonusNumText.text = GameManager.timeBonusIncrement.ToString();

			yield return new WaitForSeconds(1);
			RankBonusNumText.text = GameManager.rankBonusIncrement.ToString();

			yield return new WaitForSeconds(1);
			MoneyText.text = GameManager.moneyIncrement.ToString();

			yield return new WaitForSeconds(1);
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("BattleWinSe");
		}
		homeButton.SetActive(true);
		// Looked up by object name, so the scene must contain an object called GameManager with
		// that component.
		if (GameObject.Find("GameManager").GetComponent<GameManager>().IsWin())
		{
			changeButton.SetActive(true);
		}
	}
}
