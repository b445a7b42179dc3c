/*
 * Models a product read from JSON through the Newtonsoft attributes, with per-language text and a
 * base64 thumbnail. DisplayName and Description raise PropertyChanged when set, so bound views
 * refresh. The thumbnail is decoded into a bitmap every time it is read.
 */
namespace Calculator.Controls;

using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.IO;
using System.Windows.Media.Imaging;
public class ProductModel : INotifyPropertyChanged
{
    private string _displayName;
    private string _description;

    [JsonProperty("FieldName")]
    public string FieldName { get; set; }

    [JsonProperty("ProductHyperLink")]
    public string ProductHyperLink { get; set; }

    [JsonProperty("MultiLanguageDictionary")]
    public Dictionary<string, ProductInformationModel> MultiLanguageDictionary { get; set; }

    [JsonProperty("ThumbBase64")]
    public string ThumbBase64 { get; set; }

    /// <summary>显示名称</summary>
    public string DisplayName 
    { 
        get 
        { 
            return _displayName; 
        } 
        set 
        { 
            _displayName = value; 
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayName)));
        }
    }

    /// <summary>描述</summary>
    public string Description 
    {
        get
        {
            return _description;
        }
        set
        {
            _description = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Description)));
        }
    }

    /// <summary>产品缩略图</summary>
    public BitmapSource ThumbBitmapSource
    {
        get
        {
            // Null, empty or whitespace text yields null; a string that is not valid base64 makes
            // Convert.FromBase64String throw a FormatException.
            if (string.IsNullOrWhiteSpace(this.ThumbBase64)) return null!;

            byte[] imageData = Convert.FromBase64String(this.ThumbBase64);

            // Each read builds a new BitmapImage from a new MemoryStream, so callers that read
            // repeatedly get separate objects.
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // StreamSource has to be set between BeginInit and EndInit, as the BitmapImage
            // initialization pattern requires.
            bitmapImage.StreamSource = new MemoryStream(imageData);
            bitmapImage.EndInit();

            return bitmapImage;
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
}

/// <summary>
/// Per-language text for one product, used as the value type of MultiLanguageDictionary.
/// </summary>
public class ProductInformationModel
{
    [JsonProperty("DisplayName")]
    public string DisplayName { get; set; }

    [JsonProperty("Description")]
    public string Description { get; set; }
}
