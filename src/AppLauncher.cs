using UnityEngine.SceneManagement;
using UnityEngine;

public class AppLauncher : MonoBehaviour
{
    [SerializeField] private string desiredScene;


    // Start is called before the first frame update
    void Start()
    {
       GlobalDatas.Instance.LoadSceneSync(desiredScene);
    }


}
