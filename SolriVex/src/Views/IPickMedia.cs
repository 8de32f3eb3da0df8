namespace SolriVex.Views;

/// <summary>Receives the paths of the photos picked.</summary>
public delegate void PickPhotosResult(List<string> paths);

/// <summary>Picks photos from the phone's gallery; the platform registers its implementation.</summary>
public interface IPickMedia
{
    void PickPhotos(PickPhotosResult callback);
}
