// SKELETON: to be written by the syslink helper.
namespace PelteLio { class CreateOrFindSessionScreen : MenuScreen { public CreateOrFindSessionScreen() : base(Resources.SystemLink) { } } }
