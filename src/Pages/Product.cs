/*
 * Plain data record for a product: id, optional name, price, release date and discontinued flag.
 */
namespace BlazorClient.Client.Pages;

public class Product
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public decimal Price { get; set; }

    public DateTime Released { get; set; }
    public bool Discontinued { get; set; }
}
