using System;
using System.Collections.Generic;
using System.Linq;
using System.Mvvm;
using System.Threading.Tasks;
using System.Windows.Input;
using Velribex.DevOps.Core;
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Core.Models;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;

namespace Console.ViewModels.Dialogs;

public class CreateOrganisationDialogViewModel : ViewModel
{
    /// <summary>
    /// Raised with the id returned by the repository after a successful save; because of the empty
    /// default handler, the command can invoke it without a null check.
    /// </summary>
    public event EventHandler<int> OnOrganisationCreated = (e, x) => { };

    private string? _name;
    public string? PersonalAccessToken 
    {
        get { return _pat; }
        set
        {
            _pat = value;

            // A null or blank value is stored as given, with no cleanup.
            if (!string.IsNullOrWhiteSpace(_pat))
            {
                // Trims whitespace from both ends and then removes every remaining space,
                // including inner ones, so " ab cd " is stored as "abcd".
                _pat = _pat.Trim().Replace(" ", "");
            }

            NotifyPropertyChanged(nameof(PersonalAccessToken), true);
        }
    }

    private string? _url;

    public string Url
    {
        get { return _url; }
        set
        {
            _url = value;
            NotifyPropertyChanged(nameof(Url), true);
        }
    }

    public string? Name
    {
        get { return _name; }
        set
        {
            _name = value;
            NotifyPropertyChanged(nameof(Name), true);
        }
    }

    private DateTime _patDate;
    public DateTime PATDate
    {
        get { return _patDate; }
        set
        {
            _patDate = value;
            NotifyPropertyChanged(nameof(PATDate), true);
        }
    }

    private string? _status;
    public string? Status
    {
        get { return _status; }
        set
        {
            _status = value;
            NotifyPropertyChanged(nameof(Status), true);
        }
    }

    private string? _pat;

    private List<ComboEnumOption<OrganisationType>>? _organisationTypes;

    public List<ComboEnumOption<OrganisationType>>? OrganisationTypes
    {
        get { return _organisationTypes; }
        set
        {
            _organisationTypes = value;
            NotifyPropertyChanged(nameof(OrganisationTypes), true);
        }
    }

    private OrganisationType organisationType;

    public OrganisationType SelectedOrganisationType
    {
        get { return organisationType; }
        set
        {
            organisationType = value;
            NotifyPropertyChanged(nameof(SelectedOrganisationType), true);
        }
    }


    /// <summary>
    /// Each read of this property returns a new DelegateCommand; its second delegate is the
    /// can-execute check, evaluated against the current field values.
    /// </summary>
    public ICommand AddOrganisationCommand
    {
        get
        {
            return new DelegateCommand(async () =>
            {
                // Cleared at the start so that text left by an earlier attempt does not stay on
                // screen.
                Status = string.Empty;

                try
                {
                    IsBusy = true;
                    // Throws before anything is saved if the URL is rejected or the provider
                    // lookup fails, so the save below only runs after validation succeeds.
                    await ValidateAsync(Url, PersonalAccessToken);

                    using (var orgRepo = ServiceHost.GetRequiredService<IOrganisationRepository>())
                    {
                        // The organisation starts enabled, with its first backup time set one day
                        // after the moment of creation.
                        var organisation = new Velribex.DevOps.Entities.Organisation()
                        {
                            Name = Name,
                            Enabled = true,
                            Url = Url,
                            PAT = PersonalAccessToken,
                            PATExpiry = PATDate,
                            BackupStartTime = DateTime.Now.AddDays(1),
                            OrganisationType = SelectedOrganisationType
                        };

                        var id = await orgRepo.AddAsync(organisation);

                        OnOrganisationCreated(this, id);
                    }

                    IsBusy = false;
                }
                catch (Exception e)
                {
                    Status = "Creation Failed!";
                    IsBusy = false;
                    NotifyErrorOccurred(e);
                }
            },
                obj =>
                {
                    if (string.IsNullOrWhiteSpace(Name) ||
                        string.IsNullOrWhiteSpace(Url) ||
                        string.IsNullOrWhiteSpace(PersonalAccessToken))
                    {
                        return false;
                    }

                    if (Url.Length < 7 || (!Url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !Url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
                    {
                        return false;
                    }

                    // An expiry earlier than the current moment disables the command; the
                    // constructor's default of 30 days ahead passes this check.
                    if(PATDate < DateTime.Now)
                    {
                        return false;
                    }

                    return true;
                });
        }
    }

    public CreateOrganisationDialogViewModel()
    {
        OrganisationTypes = Velribex.DevOps.Core.Dictionaries.EnumDictionaries.OrganisationTypeDictionary.ToOptions();
        // Defaults to the value of the first option; First throws if the option list is empty.
        SelectedOrganisationType = OrganisationTypes.First().Value;

        Url = "https://dev.azure.com/";
        PATDate = DateTime.Now.AddDays(30);

    }
    public async Task ValidateAsync(string? url, string? pat)
    {
        Status = "Validating.....";

        if (string.IsNullOrWhiteSpace(Url))
        {
            throw new Exception("You must enter a Url");
        }

        if(SelectedOrganisationType == OrganisationType.AzureDevOps)
        {
            if (!Url.StartsWith("https://dev.azure.com/", StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("You must use a https://dev.azure.com/ based url");
            }
        }

        var devOpsProviderFactory = ServiceHost.GetRequiredService<IDevOpsProviderFactory>();

        // The provider is disposed when the block exits, including when the lookup throws.
        using (var devHelper = devOpsProviderFactory.Build(url, pat, SelectedOrganisationType))
        {
            await devHelper.FindProjectsAsync();
        }

        Status = "Validation Succeeded!";
    }

    public ICommand CancelCommand
    {
        get
        {
            return new DelegateCommand(() =>
            {
                try
                {
                    // Completes the dialog with a false result; any exception is reported rather
                    // than thrown.
                    NotifyOnComplete(false);
                }
                catch (Exception e)
                {
                    NotifyErrorOccurred(e);
                }
            });
        }
    }
}
