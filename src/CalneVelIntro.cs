/*
 * Plays an intro sequence. After a two-second wait, it types a randomly chosen infinite-loop
 * snippet into a TextMesh one character at a time, with key sounds and a caret. It then spawns
 * prefab copies at random positions, and once 80 exist it fades in a logo and a second overlay,
 * then loads the next scene. Awake hides the overlays and picks the text, Update drives every
 * stage from per-frame countdown timers, and the static helpers play one-shot sounds on temporary
 * objects.
 */
using UnityEngine;
public class CalneVelIntro : MonoBehaviour 
{
	public Transform CalneVel;
    public AudioClip[] keySounds;
    float height;
    float width;
	float widthHalf;
    TextMesh txtMesh;
    string textToWrite;

    float keyTimer;
    int txtIndex;
    float blinkTimer;
    int spamAmt;
    Transform fade;
    Transform fade2;
	Transform logo;
    bool showLogo;
    bool faded2;
    float loadTimer;

	int square;
    float   initialTimer    = 2f,   //  Wait this long until running 1st logic.
            keyTimerBase    = 0.05f,
            blinkTimerBase  = 0.5f,
            spamTimer       = 99999f;

    // Use this for initialization
    void    Awake   () 
    {
        // Orthographic size is half the visible height, so height is the full view height in world
        // units; widthHalf later bounds spawn x positions.
        height = 2f * Camera.main.orthographicSize;
        width = height * Camera.main.aspect;
        widthHalf = width / 2f;

        fade = transform.Find("Fade");
        // Alpha 0 keeps each overlay invisible until its Simple_Fade is reset in Update.
        fade.renderer.material.color = new Color(1, 1, 1, 0);
        fade2 = transform.Find("Fade2");
        fade2.renderer.material.color = new Color(1, 1, 1, 0);

		logo = transform.Find ("Logo");
		logo.renderer.material.color = new Color(1,1,1,0);

        txtMesh = transform.Find("Text").GetComponent<TextMesh>();
        txtMesh.text = string.Empty;

        string   infLoop  = "print(CalneVelStudios_Logo);";

        string[] options = 
        {
            "while (true) {\n" + 
                "\t\t\t\t" + infLoop + "\n" + 
                "}",
            "while (1 == 1) {\n" + 
                "\t\t\t\t" + infLoop + "\n" + 
                "}",
            "for (int i=0; i<1; i--) {\n" +
                "\t\t\t\t" + infLoop + "\n" + 
                "}",
            "for (int i=0; i<1; i++) {\n" +
                "\t\t\t\t" + infLoop + "\n" + 
                "\t\t\t\tif (i == 0) i--;\n" + 
                "}",
            "do {\n" + 
                "\t\t\t\t" + infLoop + "\n" + 
            "} while (true);",
                        
            "int count = 0;\n" + 
            "do {\n" + 
                "\t\t\t\t" + infLoop + "\n" + 
                 "\t\t\t\tcount++;\n" + 
            "} while (count > 0);",
        };
        // The integer Random.Range excludes its upper bound, so any of the six snippets can be
        // chosen.
        textToWrite = options[Random.Range(0,options.Length)];
    }
    // Update is called once per frame
    void    Update () 
    {
        initialTimer -= Time.deltaTime;
		
        string str = string.Empty + textToWrite.Substring(0,txtIndex);

        if (initialTimer <= 0f)
        {
            keyTimer -= Time.deltaTime;
            if (keyTimer <= 0f)
            {
                // Adding the base carries over any overshoot, so typing stays close to one
                // character per 0.05 seconds across uneven frames.
                keyTimer += keyTimerBase;

                // Tab characters are typed silently, and every other character plays a random key
                // sound.
                if (textToWrite.Substring(txtIndex,1) != "\t")
                {
                    PlayClip(keySounds[Random.Range(0,keySounds.Length)]);
                }
			
                ++txtIndex;

                if (txtIndex >= textToWrite.Length)
                {
                    // The huge value stops further typing and also serves as the finished signal
                    // tested by keyTimer > 10 below. Spawning starts 2 seconds later.
                    keyTimer = 9999999f;
                    txtIndex = textToWrite.Length; //  Just in case it goes over...
                    spamTimer = 2f;
                }
            }
        }

        // The caret blinks during the initial wait and after typing ends, but stays solid while
        // typing. Blink cycle: it is hidden while blinkTimer falls from 0.5 to 0, then shown until
        // it reaches -0.5, then reset.
        if (initialTimer > 0f  ||  keyTimer > 10f)
        {
            blinkTimer -= Time.deltaTime;
            if (blinkTimer <= 0f)
            {
                str += "|";

                if (blinkTimer <= -blinkTimerBase)
                {
                    blinkTimer  = blinkTimerBase;
                }
            }
        }
        else
        {
            str += "|";
        }

        txtMesh.text = str;

        
		spamTimer -= Time.deltaTime;
		if (spamTimer <= 0f)
		{
			// One copy every 0.02 seconds, so spamAmt reaches 80 after about 1.6 seconds. Spawning
			// continues after that.
			spamTimer += 0.02f;
			Transform a = Instantiate(CalneVel);
			a.parent = this.transform;
			a.localPosition = GetRandomPos();
			++spamAmt;
		}
		

		if (spamAmt >= 80)
        {
            // showLogo makes the first fade and the logo fade reset only once.
            if (!showLogo)
            {
                showLogo = true;
                fade.GetComponent<Simple_Fade>().reset();
				logo.GetComponent<Simple_Fade>().reset();
            }
			
			// Grows x and z by roughly 1% per second, compounding each frame.
			logo.localScale = new Vector3(logo.localScale.x + logo.localScale.x * 0.01f * Time.deltaTime, 1, logo.localScale.z + logo.localScale.z * 0.01f * Time.deltaTime);
            
            loadTimer += Time.deltaTime;
            // Counted from the 80th spawn, the second fade starts at 4 seconds and the menu loads
            // at 5.5 seconds, with LoadMenu called every frame from then on.
            if (loadTimer >= 4f  &&  !faded2)
            {
                faded2 = true;
                fade2.GetComponent<Simple_Fade>().reset();                
            }
            if (loadTimer >= 5.5f)
            {
                LoadMenu();
            }
        }


        string controllerID = "";
        // The prefix selects platform-specific input names, for example "M_AButton" on macOS.
        switch (Application.platform)
        {
        case RuntimePlatform.OSXEditor:
        case RuntimePlatform.OSXPlayer:
        case RuntimePlatform.OSXDashboardPlayer:
            controllerID = "M_";
            break;
        case RuntimePlatform.WindowsPlayer:
            controllerID = string.Empty;
            break;
		case RuntimePlatform.LinuxPlayer:
            controllerID = "L_";
            break;
        default:
            controllerID = string.Empty;
            break;
        }

        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown(controllerID + "AButton") || Input.GetButtonDown(controllerID + "StartButton"))
        {
            // Skipping works by running the whole sequence five times faster, not by jumping
            // ahead.
            Time.timeScale = 5f;
        }
    }

    void    LoadMenu    ()
    {
        Loader.Load("ControllerRecommended");
    }

    Vector3 GetRandomPos()
    {
		// x stays 3.2 units inside each side of the view, y is fixed at 1, and z spans -7.9 to
		// 8.4.
		return new Vector3(Random.Range(-widthHalf + 3.2f, widthHalf - 3.2f), 1f, Random.Range(-7.9f, 8.4f));
	}

    static AudioSource  PlayClip                (AudioClip clip)
    {
        var  audioSource    = PlayClipAtPoint(clip, Vector3.zero);
        // A pan level of 0 makes key sounds fully 2D, ignoring their position.
        audioSource.panLevel    = 0f;
        return audioSource;
    }
    
    static AudioSource  PlayClipAtPoint         (AudioClip clip, Vector3 pos)
    {
        return PlayClipAtPoint(clip, pos, 128);
    }
    
    static AudioSource  PlayClipAtPoint         (AudioClip clip, Vector3 pos, int priority)
    {
        // Volume comes from the sound setting in Options.
        return PlayClipAtPoint(clip, pos, priority, Options.GetAudio(Options.AudioType.Sound));
    }

    static AudioSource  PlayClipAtPoint         (AudioClip clip, Vector3 pos, int priority, float vol)
    {
        var tempSource   = new GameObject("TempAudio");
        tempSource.transform.position   = pos;
        var audioSource  = tempSource.AddComponent<AudioSource>();
        audioSource.clip    = clip;
        audioSource.priority    = priority;
        audioSource.panLevel    = 0.5f;
        audioSource.volume      = vol;
        audioSource.Play();
        // The temporary object is destroyed when the clip ends, so the returned source is usable
        // only until then.
        Destroy (tempSource, clip.length);

        return audioSource;
    }
}
