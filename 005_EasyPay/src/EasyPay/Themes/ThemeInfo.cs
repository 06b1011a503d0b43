/*
 * Tells WPF that the theme styles of this assembly's controls (RadiumCornerHoverImageButton) are in
 * Themes/Generic.xaml of this assembly.
 */
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
