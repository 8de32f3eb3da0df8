/*
 * Builds a black carousel page of images from a list of sources and pushes it onto a navigation
 * stack.
 */
namespace SolriVex.Views;

/// <summary>Shows picked images full page, one at a time, starting from the tapped one.</summary>
public class ImagePreviewer : ContentPage
{
    public CarouselView Carousel { get; } = new CarouselView();

    public ImagePreviewer(List<string> files, int index)
    {
        BackgroundColor = Colors.Black;
        Carousel.ItemTemplate = new DataTemplate(() =>
        {
            var image = new Image { Aspect = Aspect.AspectFit };
            // Binding to . makes each item, the source string itself, the image's Source.
            image.SetBinding(Image.SourceProperty, ".");
            return image;
        });
        // ToList copies the list, so later changes to the caller's list do not reach the carousel.
        Carousel.ItemsSource = files.ToList();
        Carousel.Position = index;
        Content = Carousel;
    }

    public static void PreviewImages(INavigation navigation, List<string> files, int index)
    {
        navigation.PushAsync(new ImagePreviewer(files, index));
    }
}
