/*
 * Fades a crown mesh by writing a level-based _Alpha to its material. Start and Update are empty.
 */
using UnityEngine;

public class Crown : MonoBehaviour
{
    [SerializeField] MeshRenderer mesh;
    [SerializeField] int maxCrownScore;
    [SerializeField] float crownHeight;
    private ComboManager cManager;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void UpdateAlpha(int level)
    {
        // The cast makes the division fractional, e.g. level 3 of maxCrownScore 6 gives 0.5.
        // Nothing clamps it, so levels above the max give alpha above 1.
        float alpha = (float)level / maxCrownScore;
        SetAlpha(alpha);
    }
     
    public void SetAlpha(float alpha)
    {
        mesh.material.SetFloat("_Alpha", alpha);
    }
}
