/*
 * Draws a text label near the right edge of the screen in one of three rows and holds it for two
 * seconds. It then slides the label off to the right and destroys the object one second later.
 */
using UnityEngine;

public class MoneyPopup : MonoBehaviour
{
    public string m_text = "NOICE";
    public GUISkin m_skin;
    float life = 2;
    float offset = 0;
    int ypos;

    void Start()
    {
        // The integer Random.Range excludes its upper bound, so the row is at 260, 340 or 420.
        ypos = 260 + Random.Range(0, 3) * 80;
    }

    void Update()
    {
        life -= Time.deltaTime;
        if (life < -1)
        {
            Destroy(gameObject);
        }
        if (life < 0)
        {
            offset += 240 * Time.deltaTime;
        }
    }
    void OnGUI()
    {
        GUI.skin = m_skin;
        
        GUI.Label(new Rect(Screen.width - 200 - 20 + offset, ypos, 200, 60), m_text, m_skin.button);
    }
}
