/*
 * Shows the clear screen for the pack number carried over on a "Message(toClear)" object, which
 * Start reads and then destroys. Pressing Z builds a "Message(toSelect)" object from the messenger
 * prefab holding the same pack number. It marks that object DontDestroyOnLoad so it survives
 * loading the select scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEnd : MonoBehaviour {

    [SerializeField]
    private GameObject messenger;

    private int packNumber;

    // Use this for initialization
    void Start () {
        GameObject m = GameObject.Find("Message(toClear)");
        packNumber = m.GetComponent<Message>().selectedPack;
        Destroy(m.gameObject);

        // PackXXX All Clear!!
        Text cl = GameObject.Find("ClearMessage").GetComponent<Text>();
        cl.text = "Pack" + packNumber + " All Clear!!";
        // Float division sets the hue to 0.04 + pack × 0.05, so pack 2 gives 0.14.
        cl.color = Color.HSVToRGB(0.04f + packNumber / 20f, 0.4f, 0.9f);

        // The scale factor is 1 + pack × 0.75, so pack 2 enlarges each object 2.5 times.
        GameObject.Find("PlayerImage").transform.localScale *= ( 1 + (packNumber / 4f * 3) );
        GameObject.Find("LeftCracker").transform.localScale *= (1 + (packNumber / 4f * 3));
        GameObject.Find("RightCracker").transform.localScale *= (1 + (packNumber / 4f * 3));
    }
	
	// Update is called once per frame
	void Update () {

        // ゲーム選択シーンへ
        if (Input.GetKeyDown(KeyCode.Z))
        {
            GameObject m = Instantiate(messenger);
            m.name = "Message(toSelect)";
            Message message = m.GetComponent<Message>();
            message.selectedPack = packNumber;
            DontDestroyOnLoad(m);
            SceneTransitionUtility.LoadSelectScene();
        }
    }
}
