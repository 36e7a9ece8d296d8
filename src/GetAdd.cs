using UnityEngine;

public class GetAdd : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void ASGetAdd(int num)
    {
        GlobalData.Diamond += num;
        PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
    }
}
