/*
 * Lets a guest player edit their display name and pick one of six avatar images, then sends the
 * result to the server. Start fills the name from the current user and preselects the button whose
 * URL matches the user's picture. Each image click stores the image URL and gender in a shared
 * dictionary. It may also swap in a random default name for that gender. HandleUpdate validates
 * the name, then calls LoginManager.UpdateUserAnon. Its callback closes the dialog and refreshes
 * the user data on success.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class LoginScreenBtnBehavior : MonoBehaviour
{
    public const int MIN_NAME_CHAR = 5;
    public const int MIN_FIRST_NAME_CHAR = 4;
    public const string NAME = "Name";

    string[] DEFAULT_MALE_NAMES = new string[] { "Bademiyan", "CrimeMaster", "Stud", "Don", "Superstar", "Rockstar", "Prince", "Tiger", "Casanova", "Gambler", "Dancer", "Dawood"};
    string[] DEFAULT_FEMALE_NAMES = new string[] {"Diva", "Queen", "Cuddles", "Pretty", "Preity", "Lovely", "Cute", "Gorgeous", "Sweet", "Adorable", "Beauty Queen"};


    public UIButton login;
    public UILabel name;
    public UIButton virat;
    public UIButton salman;
    public UIButton naMo;
    public UIButton anushka;
    public UIButton sharukh;
    public UIButton obama;
    public UILabel error;
    public UIButton close;

    /// <summary>
    /// The uid is captured in Start and sent with the update request.
    /// </summary>
    public string uuid = string.Empty;

    GameObject lastSelectedImage;

    /// <summary>
    /// Holds "image", "gender" and "name" for the update request. Image and gender are always
    /// written together by HandleImageClick.
    /// </summary>
    Dictionary<string, string> data = new Dictionary<string, string>();

    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(close.gameObject).onClick += HandleClose;

        UIEventListener.Get(virat.gameObject).onClick += HandleImageClick;
        UIEventListener.Get(salman.gameObject).onClick += HandleImageClick;
        UIEventListener.Get(anushka.gameObject).onClick += HandleImageClick;
        UIEventListener.Get(naMo.gameObject).onClick += HandleImageClick;
        UIEventListener.Get(sharukh.gameObject).onClick += HandleImageClick;
        UIEventListener.Get(obama.gameObject).onClick += HandleImageClick;

        UIEventListener.Get(login.gameObject).onClick += HandleUpdate;

        uuid = GameManager.Instance.GetUser().uid;
        name.text = GameManager.Instance.GetUser().name.Trim() + " " + GameManager.Instance.GetUser().lastName.Trim();

        string pic = GameManager.Instance.GetUser().pic.Trim();
        // Salman is the fallback whenever the user's picture matches no known URL.
        lastSelectedImage = salman.gameObject;

        // The matching entry's key picks the button. A matching key without its own case also
        // falls back to salman.
        if (Globals.picURL.ContainsValue(pic))
        {
            foreach (KeyValuePair<string, string> entry in Globals.picURL)
            {
                if (entry.Value.Trim() == pic)
                {
                    switch (entry.Key)
                    {
                        case "anushka":
                            lastSelectedImage = anushka.gameObject;
                            break;

                        case "virat":
                            lastSelectedImage = virat.gameObject;
                            break;

                        case "naMo":
                            lastSelectedImage = naMo.gameObject;
                            break;

                        case "obama":
                            lastSelectedImage = obama.gameObject;
                            break;

                        case "sharukh":
                            lastSelectedImage = sharukh.gameObject;
                            break;

                        default:
                            lastSelectedImage = salman.gameObject;
                            break;
                    }

                    break;
                }
            }
        }

        // Salman starts out deselected here. HandleImageClick then deselects lastSelectedImage and
        // selects it, so exactly one image is marked.
        salman.gameObject.GetComponent<GuestLoginSelectionController>().DeselectImage();
        HandleImageClick(lastSelectedImage);
    }

    /// <summary>
    /// A name the user typed is kept. Only an auto name or the "Name" placeholder is replaced by a
    /// random entry from the given list.
    /// </summary>
    string GenerateAnonDefaultName(string name, string[] defaultNames)
    {
        if(IsAutoName(name) == false && !name.Equals(NAME))
        {
            return name;
        }

        // Unity's integer Random.Range excludes its upper bound. With the 12 male names, index
        // falls in 0..10. If it equals the current name, for example "Stud" at 2, index steps to 3
        // and "Don" is returned, so the name always changes.
        int index = UnityEngine.Random.Range(0, defaultNames.Length - 1);

        if(name.Equals(defaultNames[index]))
        {
            if(index == defaultNames.Length - 1)
            {
                index = 0;
            }

            index++;
        }

        return defaultNames[index];
    }

    public void HandleClose(GameObject go)
    {
        if (LobbySceneBtnBehavior.GetLotteryIconParticleSystem() != null)
        {
            LobbySceneBtnBehavior.GetLotteryIconParticleSystem().Play();
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Exact, case-sensitive comparison against both lists. "don" is therefore not an auto name.
    /// </summary>
    bool IsAutoName(string name)
    {
        for(int i = 0; i < DEFAULT_MALE_NAMES.Length; i++)
        {
            if(name.Equals(DEFAULT_MALE_NAMES[i]))
            {
                return true;
            }
        }

        for (int i = 0; i < DEFAULT_FEMALE_NAMES.Length; i++)
        {
            if (name.Equals(DEFAULT_FEMALE_NAMES[i]))
            {
                return true;
            }
        }

        return false;
    }

    public void HandleImageClick(GameObject go)
    {
        lastSelectedImage.GetComponent<GuestLoginSelectionController>().DeselectImage();
        go.GetComponent<GuestLoginSelectionController>().SelectImage();
        // The button's GameObject name must be a key in Globals.picURL. The Dictionary indexer
        // throws for a missing key.
        data["image"] = Globals.picURL[go.name];
        if (go.GetComponent<GuestLoginSelectionController>().gender == Gender.MALE)
        {
            data["gender"] = "male";
        }
        else
        {
            data["gender"] = "female";
        }

        // Switching gender rerolls only auto names. A name the user typed survives the switch.
        if (go.GetComponent<GuestLoginSelectionController>().gender == Gender.MALE)
        {
            name.text = GenerateAnonDefaultName(name.text, DEFAULT_MALE_NAMES);
        }
        else
        {
            name.text = GenerateAnonDefaultName(name.text, DEFAULT_FEMALE_NAMES);
        }
        
        lastSelectedImage = go;
    }

    public void SendName()
    {
        // Trailing '|' characters are stripped before the shared update path runs.
        name.text = name.text.TrimEnd(new Char[] { '|' });
        HandleUpdate(login.gameObject);
    }
    
    public void HandleUpdate(GameObject go)
    {
        data["name"] = name.text.TrimEnd(new Char[] { '|' });
        data["name"] = data["name"].Trim();

        // Names under 5 characters, or the "Name" placeholder, are rejected unless they are auto
        // names. "Don" passes, but "Raj" and "Name" fail.
        if(data["name"].Length < MIN_NAME_CHAR
			|| data["name"] == NAME)
        {
			if(IsAutoName(data["name"]) == false)
			{
				error.text = "Name should contain atleast " + MIN_NAME_CHAR + " characters";
				error.gameObject.SetActive(true);
				return;
			}
        }
        
        // This rule applies only when a space follows a non-empty first word. "Raj Kumar" has its
        // space at 3, which is below 4, so it is rejected. "Ravi Kumar" passes.
        if (data["name"].IndexOf(" ") > 0 && data["name"].IndexOf(" ") < MIN_FIRST_NAME_CHAR)
        {
			error.text = "First name should contain atleast " + MIN_FIRST_NAME_CHAR + " characters";
			error.gameObject.SetActive(true);
            return;
        }

        string userName = data["name"];

        // Gender is stored in the same call as image, so checking image is enough before
        // data["gender"] is read.
        if (!data.ContainsKey("image"))
        {
            error.text = "Please Select an image";
            error.gameObject.SetActive(true);
            return;
        }

        error.gameObject.SetActive(false);
        // The error label is hidden before the request, so a stale message doesn't linger while
        // the server call runs.
        StartCoroutine(LoginManager.Instance.UpdateUserAnon(uuid, userName, string.Empty, data["image"], data["gender"], updateCallback));
    }

    void updateCallback(string msg, JsonData jData)
    {
        if (msg == "success")
        {
            // Unity defers Destroy to the end of the frame, so the user data update on the next
            // line still runs.
            HandleClose(gameObject);
            GameManager.Instance.GetUser().updateUserData(jData["Data"]);
        }
        else
        {
            error.text = "Unable to Update.. Please Try Again.";
            error.gameObject.SetActive(true);
        }
    }
}
