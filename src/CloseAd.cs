using UnityEngine;

public class CloseAd : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnClick()
    {
        // Hides the "ad" and "blackeffect" objects, then this close button.
        GameObject.Find("ad").SetActive(false);
        GameObject.Find("blackeffect").SetActive(false);
        gameObject.SetActive(false);
    }
}
