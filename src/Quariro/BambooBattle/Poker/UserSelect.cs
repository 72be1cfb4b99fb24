/*
 * On each left mouse press, calls UserSelect on the PokerGameClient of the same object, unless the
 * press falls in one of two screen areas.
 */
namespace Quariro.BambooBattle.Poker {
    
    using UnityEngine;
    
    public class UserSelect : MonoBehaviour {
        private PokerGameClient gameController;

        // Use this for initialization
        void Start () {
            this.gameController = this.gameObject.GetComponent<PokerGameClient>();
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Unity measures the mouse position from the bottom-left corner. On 1920x1080,
                // this check skips y below 270 with x up to 633.6. The next check skips x below
                // 960 with y of 720 or more.
                if (Input.mousePosition.y < Screen.height * 0.25f && Input.mousePosition.x <= Screen.width * 0.33f)
                {
                    return;
                }

                if (Input.mousePosition.x < Screen.width * 0.5f
                    && Input.mousePosition.y >= (Screen.height / 3f) * 2)
                {
                    return;
                }
                
                this.gameController.UserSelect();
            }
        }
    }
}
