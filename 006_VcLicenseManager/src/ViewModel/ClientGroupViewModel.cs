/*
 * Carries a client group's name, id and nullable membership flag; its plain properties raise no
 * change notifications.
 */
namespace VcLicenseManager.ViewModel
{
    class ClientGroupViewModel : ViewModelBase
    {
        public string Name {
            get;
            set;
        }
        public int Id {
            get;
            set;
        }
        public bool IsMembershipEditable {
            get;
            set;
        }
        public bool? IsMember {
            get;
            set;
        }
    }
}
