namespace ApiModels;

public interface IRouteModel
{
}
