/*
 * Runs a UI carousel of games: one large image with a sale badge that opens the game's page when
 * clicked, plus up to three small thumbnails per page. Every six unscaled seconds the selection
 * moves to the next game and turns the page when needed. Hovering over the large image or paging
 * by hand stops this for that instance. The game list and the download flag are static, so all
 * instances share them. The first Setup fills the list with four built-in entries from Resources;
 * a successful download replaces it with the parsed remote list, and later instances then skip the
 * download.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CalneVelWidget : MonoBehaviour {

	private const string thisGameName = "Hyper Knights";
	private const string referral = "hk";

	private float timer;
	private const float SWITCH_TIME = 6f;
	
	/// <summary>
	/// Cleared by hovering over the large image or by clicking NextGames, and never set again, so
	/// rotation stops for the rest of this instance's life.
	/// </summary>
	private bool timedCarousel = true;
	
	/// <summary>
	/// selectedCarousel indexes the whole list; the timer keeps pageIndex equal to selectedCarousel
	/// / 3.
	/// </summary>
	private int selectedCarousel;
	private int pageIndex;
	
	private static bool alreadyDownloaded = false;

	private static List<CalneVelWidget_Game> CalneVelWidget_Games = null;

	void Start() {
		Setup(); 
	}
	
	void Update() {
		if (timedCarousel) {
			timer += Time.unscaledDeltaTime;
			if( timer >= SWITCH_TIME ) {
				timer = 0;
				// With four games the selection runs 0,1,2,3,0: reaching 3 switches to page 1 and
				// rebuilds the thumbnails, and reaching 0 switches back to page 0.
				selectedCarousel = (selectedCarousel + 1) % CalneVelWidget_Games.Count;
				int newPageIndex = selectedCarousel / 3;
				if (newPageIndex != pageIndex) {
					pageIndex = newPageIndex;
					CalneVelWidget_SetupGameArray(CalneVelWidget_Games);
				}
				CalneVelWidget_DisplayGame( CalneVelWidget_Games[ selectedCarousel ] );
			}
		}
	}

	private void Setup() { 
		Transform transform = base.transform;
		
		Transform visualGameOver = transform.Find("VisualGame_Over");
		visualGameOver.gameObject.SetActive(false);
		transform.Find("VisualGame").GetComponent<CalneVelWidget_Button_UI>().MouseOverOnceFunc = () => {
			visualGameOver.gameObject.SetActive(true);
			timedCarousel = false;
		};
		transform.Find("VisualGame").GetComponent<CalneVelWidget_Button_UI>().MouseOutOnceFunc = () => {
			visualGameOver.gameObject.SetActive(false);
		};
		transform.Find("NextGames").GetComponent<CalneVelWidget_Button_UI>().ClickFunc = () => {
			if (CalneVelWidget_Games.Count > 3) {
				// The page count is the ceiling of games/3, so seven games page through 0, 1, 2
				// and back to 0.
				pageIndex = (pageIndex + 1) % Mathf.CeilToInt(CalneVelWidget_Games.Count * 1f / 3f);
				CalneVelWidget_SetupGameArray(CalneVelWidget_Games);
				timedCarousel = false;
			}
		};
		// Stays hidden until a download (this instance's or an earlier one's) has finished, then
		// shows whether there are more than three games.
		transform.Find("NextGames").gameObject.SetActive(alreadyDownloaded && CalneVelWidget_Games.Count > 3);
		if (CalneVelWidget_Games == null) {
			CalneVelWidget_Games = new List<CalneVelWidget_Game>();
			CalneVelWidget_Games.Add( new CalneVelWidget_Game( "Blueprint Tycoon", "http://www.first-title.example/",
				(Texture2D)Resources.Load("CalneVelWidget/BlueprintTycoon"),
				(Texture2D)Resources.Load("CalneVelWidget/BlueprintTycoon_Small"),
				0 ) );
			CalneVelWidget_Games.Add( new CalneVelWidget_Game( "Game Corp DX", "http://www.second-title.example/", 
				(Texture2D)Resources.Load("CalneVelWidget/GameCorpDX"), 
				(Texture2D)Resources.Load("CalneVelWidget/GameCorpDX_Small"), 
				0 ) );
			CalneVelWidget_Games.Add( new CalneVelWidget_Game( "Survivor Squad Gauntlets", "http://www.third-title.example/sequel/",
				(Texture2D)Resources.Load("CalneVelWidget/SurvivorSquadGauntlets"),
				(Texture2D)Resources.Load("CalneVelWidget/SurvivorSquadGauntlets_Small"),
				0 ) );
			CalneVelWidget_Games.Add( new CalneVelWidget_Game( "Survivor Squad", "http://www.third-title.example/index2.html", 
				(Texture2D)Resources.Load("CalneVelWidget/SurvivorSquad"), 
				(Texture2D)Resources.Load("CalneVelWidget/SurvivorSquad_Small"), 
				0 ) );
		}
		CalneVelWidget_SetupGameArray(CalneVelWidget_Games);
		
		selectedCarousel = 0;
		
		// A failed download leaves the flag false, so a later instance tries again.
		if (!alreadyDownloaded) {
			StartCoroutine(CalneVelWidget_Download());
		}
	}
	
	IEnumerator CalneVelWidget_Download() {
		string url = "http://www.second-title.example/endlessWidget";
		WWW www = new WWW(url);
		yield return www;
		
		List<CalneVelWidget_Game> downloadedList = null;
		Texture2D img;
		
		if (www.error != null) {
			Debug.Log("Could not contact Endless Widget");
		} else {
			Debug.Log("Endless Widget Downloaded");
			alreadyDownloaded = true;
			downloadedList = new List<CalneVelWidget_Game>();
			// Each response line is split on '#' into name, url, image key and discount; lines
			// with fewer than four fields are skipped.
			string[] split = www.text.Split(new string[]{"\n"}, System.StringSplitOptions.None);
			foreach (string splitThis in split) {
				string[] content = splitThis.Split(new string[]{"#"}, System.StringSplitOptions.None);
				if (content.Length >= 4) {
					bool found = false;
					// A name already in the list keeps its entry and its textures and only takes
					// the new discount.
					for (int i = 0; i < CalneVelWidget_Games.Count; i++) {
						CalneVelWidget_Game game = CalneVelWidget_Games[i];
						if (game.name == content[0]) {
							found = true;
							if (game.discount != int.Parse(content[3])) {
								game.discount = int.Parse(content[3]);
							}
							downloadedList.Add(game);
						}
					}
					// For unknown names, except this game's own, both images are fetched one after
					// the other; if a fetch fails, its texture stays the 1x1 placeholder.
					if (!found && content[0] != thisGameName) {
						img = new Texture2D(1, 1, TextureFormat.DXT5, true);
						www = new WWW("http://www.second-title.example/EndlessWidget/" + content[2] + ".png");
						yield return www;
						if (www.error == null) {
							www.LoadImageIntoTexture(img);
						}
						Texture2D imgSmall = new Texture2D(1, 1, TextureFormat.DXT5, true);
						www = new WWW("http://www.second-title.example/EndlessWidget/" + content[2] + "_Small.png");
						yield return www;
						if (www.error == null) {
							www.LoadImageIntoTexture(imgSmall);
						}
						
						downloadedList.Add(new CalneVelWidget_Game(content[0], content[1], img, imgSmall, int.Parse(content[3])));
					}
				}
			}
		}
		
		// The current list is kept when the request failed or produced no entries.
		if (downloadedList != null && downloadedList.Count > 0) {
			CalneVelWidget_Games = downloadedList;
		}
		
		base.transform.Find("NextGames").gameObject.SetActive(CalneVelWidget_Games.Count > 3);
		
		pageIndex = 0;
		CalneVelWidget_SetupGameArray(CalneVelWidget_Games);
		
		selectedCarousel = 0;
	}
	
	/// <summary>
	/// Hides all three thumbnails, then fills slots from the current page and stops at the end of
	/// the list, so four games on page 1 show only slot 0. It finishes by displaying the page's
	/// first game, which needs pageIndex*3 inside the list, and by restarting the timer.
	/// </summary>
	private void CalneVelWidget_SetupGameArray(List<CalneVelWidget_Game> games) {
		Transform transform = base.transform;
		
		Transform visualGame = transform.Find("VisualGame");

		transform.Find("VisualGame_Small_" + 0).gameObject.SetActive(false);
		transform.Find("VisualGame_Small_" + 1).gameObject.SetActive(false);
		transform.Find("VisualGame_Small_" + 2).gameObject.SetActive(false);
		
		int i = 0;
		for (int index = pageIndex * 3; index < pageIndex * 3 + 3; index++) {
			if (index >= games.Count) {
				break;
			}
			CalneVelWidget_Game game = games[index];
			transform.Find("VisualGame_Small_" + i).GetComponent<UnityEngine.UI.Image>().sprite = Sprite.Create(game.imgSmall, new Rect(0, 0, game.imgSmall.width, game.imgSmall.height), new Vector2(0.5f, 0.5f)); 
			transform.Find("VisualGame_Small_" + i).gameObject.SetActive(true);
			// game is declared inside the loop body, so each thumbnail's click shows its own game.
			transform.Find("VisualGame_Small_" + i).GetComponent<CalneVelWidget_Button_UI>().ClickFunc = () => { CalneVelWidget_DisplayGame(game); };
			
			Transform sale = transform.Find("VisualGame_Small_" + i).Find("Sale");
			if (game.discount > 0) {
				sale.gameObject.SetActive(true);
				sale.Find("Discount").GetComponent<UnityEngine.UI.Text>().text = "-" + game.discount + "%";
			} else {
				sale.gameObject.SetActive(false);
			}
			i++;
		}
		
		CalneVelWidget_DisplayGame(games[pageIndex * 3]);
		timer = 0;
	}
	
	/// <summary>
	/// Replaces the large image and sale badge and rebinds the click to this game, so each call
	/// drops the previous game's handler.
	/// </summary>
	private void CalneVelWidget_DisplayGame(CalneVelWidget_Game game) {
		Transform transform = base.transform;
		
		Transform visualGame = transform.Find("VisualGame");
		Transform sale = visualGame.Find("Sale");

		visualGame.GetComponent<UnityEngine.UI.Image>().sprite = Sprite.Create(game.img, new Rect(0, 0, game.img.width, game.img.height), new Vector2(0.5f, 0.5f));
		if (game.discount > 0) {
			sale.gameObject.SetActive(true);
			sale.Find("Discount").GetComponent<UnityEngine.UI.Text>().text = "-" + game.discount + "%";
		} else {
			sale.gameObject.SetActive(false);
		}
		
		visualGame.GetComponent<CalneVelWidget_Button_UI>().ClickFunc = () => {
			// The referral code is added after ?r= at the end of the game's url.
			string target = game.url + "?r=" + referral;
			if (IsWebUrl(target)) {
				Application.OpenURL(target);
			}
		};
	}
	
	/// <summary>
	/// Accepts only absolute URIs whose scheme is http or https; anything else, including text that
	/// cannot be parsed, gives false.
	/// </summary>
	private static bool IsWebUrl(string url) {
		System.Uri uri;
		return System.Uri.TryCreate(url, System.UriKind.Absolute, out uri)
			&& (uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps);
	}
	
	/// <summary>
	/// One carousel entry; a discount above zero shows as a "-N%" badge on both the thumbnail and
	/// the large image.
	/// </summary>
	private class CalneVelWidget_Game {
		public string name;
		public string url;
		public Texture2D img;
		public Texture2D imgSmall;
		public int discount;
		
		public CalneVelWidget_Game(string name, string url, Texture2D img, Texture2D imgSmall, int discount) {
			this.name = name;
			this.url = url;
			this.img = img;
			this.imgSmall = imgSmall;
			this.discount = discount;
		}
	}
	
}
