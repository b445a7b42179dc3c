namespace Calculator.Controls;

using AlarmClock.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// The recommended products, read from Products.json beside the app, with their texts in
/// SettingService.Instance.Language (else en-US); a click opens the product's link.
/// </summary>
public partial class CompanyInformationControl : UserControl
{
    public CompanyInformationControl()
    {
        InitializeComponent();

        // A missing or unreadable Products.json throws from the constructor.
        var products = JsonConvert.DeserializeObject<List<ProductModel>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Products.json")));
        foreach (var product in products)
        {
            var texts = product.MultiLanguageDictionary.TryGetValue(SettingService.Instance.Language, out var information)
                ? information
                : product.MultiLanguageDictionary.GetValueOrDefault("en-US") ?? product.MultiLanguageDictionary.Values.First();
            product.DisplayName = texts.DisplayName;
            product.Description = texts.Description;
        }
        icProducts.ItemsSource = products;
    }

    private void Product_Click(object sender, RoutedEventArgs e)
    {
        // The clicked element's DataContext is the product bound from ItemsSource.
        var product = (ProductModel)((FrameworkElement)sender).DataContext;
        new LinkService().Link(product.ProductHyperLink);
    }
}
