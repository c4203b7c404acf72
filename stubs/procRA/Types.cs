// Stand-in for the licence library procRA: the product and network-licence kinds it names.
namespace procRA
{
	public enum ProductType
	{
		Studio,
		Studio3
	}

	public enum NetworkLicenceType
	{
		FourUsers
	}
}
