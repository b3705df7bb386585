/*
 * Instantiates the UIPrefab asset through ResourceLoader as soon as this object awakens.
 */
using Magic.Packages.MagicLoading.Runtime.Loading;

public class UIStarterBehaviour : MagicBehavior
{
    public MagicAsset UIPrefab;

    protected override void LinkAllDependencies()
    {
        
    }

    private void Awake()
    {
        SingletonNoEdit<ResourceLoader>.singleton.InstantiateManually(UIPrefab);
    }
}
