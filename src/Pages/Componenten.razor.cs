/*
 * Serves the /componenten page, where authorised users browse, add and edit components. At
 * startup, and only for an authenticated user, it loads every component and every active WTB
 * component from the injected service into in-memory lists. Each list is shown in a paged
 * QuickGrid whose rows are narrowed by search boxes placed in the column headers. The add/edit
 * popup binds its form to editComponent, and its component number can be filled by picking a row
 * in a second WTB popup, which also sets chosenWTBComponent for the customer and location block.
 * The render tree is built by hand, and most helpers wrap their output in a region so their
 * internal sequence numbers can restart at zero.
 */
using VelvoVel.Client.Services;
using VelvoVel.Client.Shared.Components;
using VelvoVel.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.QuickGrid;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using System.Security.Claims;

namespace VelvoVel.Client.Pages;

[Route("/componenten")]
public class Componenten : ComponentBase
{
    [Inject]
    private IComponentService componentService { get; set; }
    [Inject]
    private AuthenticationStateProvider AuthStateProvider { get; set; }

    /// <summary>
    /// Shows the page spinner instead of the grid while OnInitializedAsync is fetching data.
    /// </summary>
    private bool loading = false;
    /// <summary>
    /// While true, the add popup body shows a spinner, and that spinner takes priority over the
    /// error message.
    /// </summary>
    private bool sendingComponent = false;
    /// <summary>
    /// Set true only when AddComponent reports failure, which makes the popup body show the red
    /// error line; it is cleared again at the start of the next send.
    /// </summary>
    private bool sendComponent = false;
    private bool sendSuccess = false;

    /// <summary>
    /// Model bound to the popup form. OpenEditComponent points it at the grid row itself, so typed
    /// changes alter that row object in place even before sending.
    /// </summary>
    private ComponentDto editComponent = new ComponentDto();
    private List<ComponentDto> components = [];
    private string componentFilter = "";
    /// <summary>
    /// Empty queryable until initialisation fills it from the loaded list, so the grid can render
    /// before data arrives.
    /// </summary>
    private IQueryable<ComponentDto> listItems = Enumerable.Empty<ComponentDto>().AsQueryable();
    /// <summary>
    /// Rebuilt on every read, so the grid sees the current filter at each render. An empty filter
    /// returns all items; otherwise the match is a case-insensitive substring test on ComponentNo.
    /// For example, "ab" keeps "XAB-12".
    /// </summary>
    private IQueryable<ComponentDto> filterListItems
    {
        get
        {
            IQueryable<ComponentDto> fill = listItems;

            if (!string.IsNullOrEmpty(componentFilter))
            {
                fill = fill.Where(c => c.ComponentNo.Contains(componentFilter, StringComparison.CurrentCultureIgnoreCase));
            }

            return fill;
        }
    }
    /// <summary>
    /// Shared by the grid and its paginator. The page-size select beside the grid offers 5, 10, 20
    /// and 50.
    /// </summary>
    PaginationState pagination = new PaginationState { ItemsPerPage = 10 };

    private List<WTBComponentDto> wtbComponents = [];
    private WTBComponentDto chosenWTBComponent = new WTBComponentDto();
    private string wtbCompFilter = "";
    private string wtbCompLocatieFilter = "";
    private string wtbCompKlantnrFilter = "";
    private string wtbCompKlantFilter = "";
    private IQueryable<WTBComponentDto> wtbListItems = Enumerable.Empty<WTBComponentDto>().AsQueryable();
    /// <summary>
    /// Each non-empty filter adds one more Where, so the filters combine with AND. For example,
    /// number "12" plus customer "de" keeps only rows matching both. Every test is a
    /// case-insensitive substring match.
    /// </summary>
    private IQueryable<WTBComponentDto> filterWTBListItems
    {
        get
        {
            IQueryable<WTBComponentDto> fill = wtbListItems;

            if (!string.IsNullOrEmpty(wtbCompFilter))
            {
                fill = fill.Where(c => c.ComponentNo.Contains(wtbCompFilter, StringComparison.CurrentCultureIgnoreCase));
            }
            if (!string.IsNullOrEmpty(wtbCompLocatieFilter))
            {
                fill = fill.Where(c => c.Locatienummer.Contains(wtbCompLocatieFilter, StringComparison.CurrentCultureIgnoreCase));
            }
            if (!string.IsNullOrEmpty(wtbCompKlantnrFilter))
            {
                fill = fill.Where(c => c.KlantNummer.Contains(wtbCompKlantnrFilter, StringComparison.CurrentCultureIgnoreCase));
            }
            if (!string.IsNullOrEmpty(wtbCompKlantFilter))
            {
                fill = fill.Where(c => c.Klant.Contains(wtbCompKlantFilter, StringComparison.CurrentCultureIgnoreCase));
            }

            return fill;
        }
    }
    PaginationState wtbPagination = new PaginationState { ItemsPerPage = 10 };

    /// <summary>
    /// Filled by AddComponentReferenceCapture during rendering. The Open and Close helpers check
    /// for null, so calls made before the first render do nothing.
    /// </summary>
    private Popup addComponentPopup;
    private Popup wtbComponentPopup;


    /// <summary>
    /// Both lists are loaded only for an authenticated user; otherwise they stay empty. The two
    /// service calls run one after the other, and loading is cleared only after both finish.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        loading = true;
        var authState = await AuthStateProvider.GetAuthenticationStateAsync();
        ClaimsPrincipal user = authState.User;
        if (user.Identity != null && user.Identity.IsAuthenticated)
        {
            components = await componentService.GetAllComponents();
            listItems = components.AsQueryable();
            wtbComponents = await componentService.GetAllActiveWTBComponents();
            wtbListItems = wtbComponents.AsQueryable();
        }
        loading = false;

        await base.OnInitializedAsync();
    }

    private void OpenAddComponentPopup()
    {
        if (addComponentPopup is not null)
        {
            addComponentPopup.Open();
        }
    }
    /// <summary>
    /// Replacing both objects means the next Toevoegen starts with a blank form and no customer
    /// block. After an edit, this also detaches the form from the grid row it was bound to.
    /// </summary>
    private void CloseAddComponentPopup()
    {
        chosenWTBComponent = new WTBComponentDto();
        editComponent = new ComponentDto();
        if (addComponentPopup is not null)
        {
            addComponentPopup.Close();
        }
    }

    private void OpenWTBComponentPopup()
    {
        if (wtbComponentPopup is not null)
        {
            wtbComponentPopup.Open();
        }
    }
    private void CloseWTBComponentPopup()
    {
        if (wtbComponentPopup is not null)
        {
            wtbComponentPopup.Close();
        }
    }

    /// <summary>
    /// Copies only the number into the form, but keeps the whole WTB record so the add popup can
    /// show its customer and location details. The WTB popup is then closed, leaving the add popup
    /// open.
    /// </summary>
    private void KiesWTBComponent(WTBComponentDto comp)
    {
        editComponent.ComponentNo = comp.ComponentNo;
        chosenWTBComponent = comp;
        CloseWTBComponentPopup();
    }

    /// <summary>
    /// The same AddComponent call is made whether the popup was opened through Toevoegen or Wijzig.
    /// On success the component list is fetched again and the popup closes, which resets the form.
    /// On failure the popup stays open with the entered values and the error line shown.
    /// </summary>
    private async Task SendComponent()
    {
        sendingComponent = true;
        sendComponent = false;

        if (await componentService.AddComponent(editComponent)) 
        {
            components = await componentService.GetAllComponents();
            listItems = components.AsQueryable();

            sendingComponent = false;
            CloseAddComponentPopup();
        }
        else
        {
            sendComponent = true;
        }
        sendingComponent = false;
    }

    /// <summary>
    /// Finds the WTB record by comparing lower-cased component numbers and takes the first match.
    /// If nothing matches, a blank record is used, so the customer block stays hidden.
    /// </summary>
    private void OpenEditComponent(ComponentDto comp)
    {
        var wtb = wtbComponents.Where(c => c.ComponentNo.ToLower().Equals(comp.ComponentNo.ToLower())).FirstOrDefault();
        chosenWTBComponent = (wtb == null) ? new WTBComponentDto() : wtb;
        editComponent = comp;
        OpenAddComponentPopup();
    }

    /// <summary>
    /// Wraps the whole page in AuthorizeView with two roles given as one comma-separated string.
    /// Users without either role see only the Dutch no-access message.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AuthorizeView>(0);
        builder.AddComponentParameter(1, "Roles", "zuivering_Beheerder, zuivering_Medewerker");
        // The authentication state passed to the fragment is not used; RenderAuthorized reads only
        // the page's own fields.
        builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(authContext => RenderAuthorized));
        builder.AddAttribute(3, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => notAuthorized =>
            notAuthorized.AddMarkupContent(0, "<p>U heeft helaas geen toegang tot deze pagina</p>")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Both popups are rendered even while loading, so their references are captured early. Regions
    /// keep the sequence numbers of each sub-builder apart from this method's own numbers.
    /// </summary>
    private void RenderAuthorized(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h4>Componenten</h4><hr>");
        if (loading)
        {
            builder.AddMarkupContent(1, "<div class=\"spinner\"></div>");
        }
        else
        {
            builder.OpenRegion(2);
            RenderComponentList(builder);
            builder.CloseRegion();
        }

        builder.OpenRegion(3);
        RenderAddComponentPopup(builder);
        builder.CloseRegion();

        builder.OpenRegion(4);
        RenderWTBComponentPopup(builder);
        builder.CloseRegion();
    }

    private void RenderComponentList(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "componentContainer");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "col");
        // No button type is passed, so the attribute is left out.
        AddButton(builder, 6, null, "btn btn-primary", EventCallback.Factory.Create<MouseEventArgs>(this, OpenAddComponentPopup), "Toevoegen");
        builder.CloseElement();
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "col");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "id", "componentSelector");
        builder.AddContent(11, "Aantal componenten per pagina: ");
        builder.OpenElement(12, "select");
        builder.AddAttribute(13, "class", "comperppage");
        builder.AddAttribute(14, "value", BindConverter.FormatValue(pagination.ItemsPerPage));
        // Binder that parses the selected option text as an int and writes it straight into the
        // pagination state. SetUpdatesAttributeName on the next line marks "value" as the
        // attribute this event keeps in sync.
        builder.AddAttribute(15, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => pagination.ItemsPerPage = value, pagination.ItemsPerPage));
        builder.SetUpdatesAttributeName("value");
        AddOptions(builder, 16, "5", "10", "20", "50");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "row");
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "grid");
        builder.OpenComponent<QuickGrid<ComponentDto>>(21);
        // Reads the filtering property at render time, so a keystroke in a search box, which
        // triggers a re-render, changes the rows shown.
        builder.AddComponentParameter(22, "Items", filterListItems);
        builder.AddComponentParameter(23, "Pagination", pagination);
        builder.AddComponentParameter(24, "Theme", "default");
        // Rows are keyed by Id so QuickGrid can match them across re-renders after filtering or
        // reloading.
        builder.AddComponentParameter(25, "ItemKey", (Func<ComponentDto, object>)(c => c.Id));
        builder.AddAttribute(26, "ChildContent", (RenderFragment)RenderComponentColumns);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        AddPaginatorRow(builder, 27, pagination);

        builder.CloseElement();
    }

    private void RenderComponentColumns(RenderTreeBuilder builder)
    {
        // The search box goes into the column's options panel and writes to componentFilter on
        // each input.
        AddPropertyColumn<ComponentDto, string>(builder, 0, c => c.ComponentNo, true, "Component nr.",
            SearchBox("Component nr", componentFilter, value => componentFilter = value));
        AddPropertyColumn<ComponentDto, string>(builder, 1, c => c.Tappunt, true);
        AddPropertyColumn<ComponentDto, string>(builder, 2, c => c.Industrie, true);
        AddPropertyColumn<ComponentDto, string>(builder, 3, c => c.Temperatuur, true);
        AddPropertyColumn<ComponentDto, string>(builder, 4, c => c.ProcessStap, true);
        AddPropertyColumn<ComponentDto, string>(builder, 5, c => c.Beluchting, true);
        AddPropertyColumn<ComponentDto, DateTime>(builder, 6, c => c.Aangemaakt, true, cssClass: "qgDate");
        AddPropertyColumn<ComponentDto, DateTime>(builder, 7, c => c.Geupdate, true, cssClass: "qgDate");
        // The lambda captures each row's own item, so Wijzig opens the editor for that specific
        // row.
        AddTemplateColumn<ComponentDto>(builder, 8, "Acties", context => button =>
            AddButton(button, 0, null, "btn btn-primary", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditComponent(context)), "Wijzig"));
    }

    private void RenderAddComponentPopup(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Popup>(0);
        builder.AddComponentParameter(1, "Width", "900px");
        builder.AddComponentParameter(2, "BackgroundColor", "#f5f7f6");
        builder.AddAttribute(3, "Title", (RenderFragment)(title => title.AddContent(0, "Component toevoegen")));
        builder.AddAttribute(4, "Body", (RenderFragment)RenderAddComponentBody);
        builder.AddAttribute(5, "Footer", (RenderFragment)(footer =>
        {
            AddButton(footer, 0, "button", "btn btn-primary", EventCallback.Factory.Create<MouseEventArgs>(this, SendComponent), "Toevoegen");
            AddButton(footer, 1, "button", "btn btn-secondary", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAddComponentPopup), "Sluiten");
        }));
        // Stores the Popup instance so OpenAddComponentPopup and CloseAddComponentPopup can call
        // it.
        builder.AddComponentReferenceCapture(6, value => addComponentPopup = (Popup)value);
        builder.CloseComponent();
    }

    private void RenderAddComponentBody(RenderTreeBuilder builder)
    {
        // The customer and location block appears only once a WTB component has been chosen or
        // matched, because a blank record has no ComponentNo.
        if (!string.IsNullOrEmpty(chosenWTBComponent.ComponentNo))
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row wtbCompInfo");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col");
            builder.AddMarkupContent(4, "<b>Klant informatie</b><br>");
            builder.AddContent(5, chosenWTBComponent.Klant);
            builder.AddMarkupContent(6, "<br>");
            builder.AddContent(7, chosenWTBComponent.KlantNummer);
            builder.AddMarkupContent(8, "<br>");
            builder.AddContent(9, chosenWTBComponent.Address);
            builder.AddMarkupContent(10, "<br>");
            builder.AddContent(11, chosenWTBComponent.PostCode);
            builder.AddContent(12, " ");
            builder.AddContent(13, chosenWTBComponent.City);
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "col");
            builder.AddMarkupContent(16, "<b>Locatie</b><br>");
            builder.OpenElement(17, "b");
            builder.AddContent(18, chosenWTBComponent.Locatienummer);
            builder.AddContent(19, ": ");
            builder.CloseElement();
            builder.AddContent(20, chosenWTBComponent.Locatie);
            builder.AddMarkupContent(21, "<br>");
            builder.AddContent(22, chosenWTBComponent.Ruimte);
            builder.AddMarkupContent(23, "<br>");
            builder.AddContent(24, chosenWTBComponent.Ruimtenummer);
            builder.AddMarkupContent(25, "<br>");
            builder.AddContent(26, chosenWTBComponent.Tappunt);
            builder.AddMarkupContent(27, "<br>");
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "row");
        builder.OpenComponent<EditForm>(30);
        builder.AddComponentParameter(31, "Model", editComponent);
        // The EditContext is ignored; the form fields bind directly to editComponent through their
        // setters.
        builder.AddAttribute(32, "ChildContent", (RenderFragment<EditContext>)(editComponentContext => RenderComponentForm));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "row");
        // The spinner wins over the error message. The error needs sendComponent, which only a
        // failed send sets.
        if (sendingComponent)
        {
            builder.AddMarkupContent(35, "<div class=\"spinner\"></div>");
        }
        else if (sendComponent && !sendSuccess)
        {
            builder.AddMarkupContent(36, "<span style=\"color: red;\">Fout tijdens toevoegen van component!</span>");
        }
        builder.CloseElement();
    }

    private void RenderComponentForm(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label for=\"componentnr\">Component nummer:</label><br>");
        builder.OpenElement(1, "span");
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "type", "text");
        builder.AddAttribute(4, "class", "comp-input ci-textimg");
        builder.AddAttribute(5, "id", "componentnr");
        // The binding takes sequence numbers 6 and 7, which is why the image below starts at 8.
        AddStringBinding(builder, 6, "onchange", editComponent.ComponentNo, value => editComponent.ComponentNo = value);
        builder.CloseElement();
        builder.OpenElement(8, "img");
        builder.AddAttribute(9, "class", "comp-input ci-button");
        builder.AddAttribute(10, "src", "./images/more_vert.svg");
        builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenWTBComponentPopup));
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(12, "<label for=\"tappunt\">Tappunt:</label><br>");
        builder.OpenElement(13, "input");
        builder.AddAttribute(14, "type", "text");
        builder.AddAttribute(15, "class", "comp-input");
        builder.AddAttribute(16, "id", "tappunt");
        // The binding takes 17 and 18, so the select fields that follow start at 19.
        AddStringBinding(builder, 17, "onchange", editComponent.Tappunt, value => editComponent.Tappunt = value);
        builder.CloseElement();

        // Each select field opens its own region at one sequence number, so consecutive numbers 19
        // to 22 are enough for the whole field. The option texts also serve as the stored values.
        AddSelectField(builder, 19, "industie", "Industie:", editComponent.Industrie, value => editComponent.Industrie = value,
            "Rioolwaterzuivering", "Vleesverwerking", "Groente/fruit", "(Mest)vergisting", "Zuivel", "Papier",
            "Drank", "Overslag", "Chemie", "Maakindustrie", "Textiel", "Overig");
        AddSelectField(builder, 20, "temperatuur", "Temperatuur:", editComponent.Temperatuur, value => editComponent.Temperatuur = value,
            "Warm", "Koud");
        AddSelectField(builder, 21, "processStap", "ProcessStap:", editComponent.ProcessStap, value => editComponent.ProcessStap = value,
            "Influent", "Anaeroob", "Aeroob", "Aeroob na anaeroob", "Slibscheiding", "Effluent", "Slibindikking", "Overig");
        AddSelectField(builder, 22, "beluchting", "Beluchting:", editComponent.Beluchting, value => editComponent.Beluchting = value,
            "Geen", "Fijne bellen", "Grove bellen", "Micro/pure zuurstof", "Puntbeluchting", "Borstelbeluchting", "Verneveling", "Overig");
    }

    /// <summary>
    /// Wider than the add popup because its grid shows eleven columns. It is rendered alongside the
    /// add popup, so both can be open together.
    /// </summary>
    private void RenderWTBComponentPopup(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Popup>(0);
        builder.AddComponentParameter(1, "Width", "1500px");
        builder.AddComponentParameter(2, "BackgroundColor", "#f5f7f6");
        builder.AddAttribute(3, "Title", (RenderFragment)(title => title.AddContent(0, "Zoek WTB component")));
        builder.AddAttribute(4, "Body", (RenderFragment)RenderWTBComponentBody);
        builder.AddAttribute(5, "Footer", (RenderFragment)(footer =>
            AddButton(footer, 0, "button", "btn btn-secondary", EventCallback.Factory.Create<MouseEventArgs>(this, CloseWTBComponentPopup), "Sluiten")));
        builder.AddComponentReferenceCapture(6, value => wtbComponentPopup = (Popup)value);
        builder.CloseComponent();
    }

    private void RenderWTBComponentBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "grid");
        builder.AddAttribute(4, "id", "wtbGrid");
        builder.OpenComponent<QuickGrid<WTBComponentDto>>(5);
        // Uses the four-way WTB filter and its own pagination state, independent of the main grid.
        builder.AddComponentParameter(6, "Items", filterWTBListItems);
        builder.AddComponentParameter(7, "Pagination", wtbPagination);
        builder.AddComponentParameter(8, "Theme", "default");
        builder.AddComponentParameter(9, "ItemKey", (Func<WTBComponentDto, object>)(c => c.Id));
        builder.AddAttribute(10, "ChildContent", (RenderFragment)RenderWTBComponentColumns);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // The paginator receives the same state object as the WTB grid, which keeps them on the
        // same page.
        AddPaginatorRow(builder, 11, wtbPagination);
    }

    private void RenderWTBComponentColumns(RenderTreeBuilder builder)
    {
        // Four columns carry search boxes, each tied to one of the four WTB filter strings read by
        // filterWTBListItems.
        AddPropertyColumn<WTBComponentDto, string>(builder, 0, c => c.ComponentNo, true, "Component nr.",
            SearchBox("Component nr", wtbCompFilter, value => wtbCompFilter = value));
        AddPropertyColumn<WTBComponentDto, string>(builder, 1, c => c.Locatienummer, true,
            columnOptions: SearchBox("Locatie nr", wtbCompLocatieFilter, value => wtbCompLocatieFilter = value));
        AddPropertyColumn<WTBComponentDto, string>(builder, 2, c => c.KlantNummer, true,
            columnOptions: SearchBox("Klant nr", wtbCompKlantnrFilter, value => wtbCompKlantnrFilter = value));
        AddPropertyColumn<WTBComponentDto, string>(builder, 3, c => c.Klant, true,
            columnOptions: SearchBox("Klant", wtbCompKlantFilter, value => wtbCompKlantFilter = value));
        // No sortable value is passed, so QuickGrid's default sorting behaviour applies to these
        // columns.
        AddPropertyColumn<WTBComponentDto, string>(builder, 4, c => c.Address, title: "Adres");
        AddPropertyColumn<WTBComponentDto, string>(builder, 5, c => c.PostCode, title: "Postcode");
        AddPropertyColumn<WTBComponentDto, string>(builder, 6, c => c.City, title: "Stad");
        AddPropertyColumn<WTBComponentDto, string>(builder, 7, c => c.Locatie, true);
        AddPropertyColumn<WTBComponentDto, string>(builder, 8, c => c.Ruimte, true);
        AddPropertyColumn<WTBComponentDto, string>(builder, 9, c => c.Ruimtenummer);
        AddPropertyColumn<WTBComponentDto, string>(builder, 10, c => c.Tappunt);
        AddTemplateColumn<WTBComponentDto>(builder, 11, "Acties", context => button =>
            AddButton(button, 0, null, "btn btn-primary", EventCallback.Factory.Create<MouseEventArgs>(this, () => KiesWTBComponent(context)), "Kies"));
    }

    /// <summary>
    /// Returns a fragment that closes over the filter value as it was when the columns rendered.
    /// Every keystroke goes through the setter on "oninput", rather than waiting for the field to
    /// lose focus.
    /// </summary>
    private RenderFragment SearchBox(string placeholder, string value, Action<string> setter) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "search-box");
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "class", "form-control");
        builder.AddAttribute(4, "type", "search");
        builder.AddAttribute(5, "autofocus");
        builder.AddAttribute(6, "placeholder", placeholder);
        AddStringBinding(builder, 7, "oninput", value, setter);
        builder.CloseElement();
        builder.CloseElement();
    };

    /// <summary>
    /// Uses two sequence numbers: sequence for "value" and sequence + 1 for the event. Callers must
    /// leave that second number free, as RenderComponentForm does by skipping 7 and 18.
    /// </summary>
    private void AddStringBinding(RenderTreeBuilder builder, int sequence, string eventName, string value, Action<string> setter)
    {
        // FormatValue turns the current string into the attribute value, so the field shows the
        // model's value on each render.
        builder.AddAttribute(sequence, "value", BindConverter.FormatValue(value));
        // CreateBinder passes the browser's new text to the setter and then re-renders this
        // component.
        builder.AddAttribute(sequence + 1, eventName, EventCallback.Factory.CreateBinder(this, setter, value));
        builder.SetUpdatesAttributeName("value");
    }

    /// <summary>
    /// The id is used both for the label's for attribute and for the select's id. The label text is
    /// inserted as raw markup, not as encoded content.
    /// </summary>
    private void AddSelectField(RenderTreeBuilder builder, int sequence, string id, string label, string value, Action<string> setter, params string[] options)
    {
        builder.OpenRegion(sequence);
        builder.AddMarkupContent(0, $"<label for=\"{id}\">{label}</label><br>");
        builder.OpenElement(1, "select");
        builder.AddAttribute(2, "class", "comp-input");
        builder.AddAttribute(3, "id", id);
        // The binding takes 4 and 5 inside the region, so the options start at 6.
        AddStringBinding(builder, 4, "onchange", value, setter);
        AddOptions(builder, 6, options);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Each option has text but no value attribute, so the browser submits the text itself. Inside
    /// the loop every option reuses sequence numbers 0 and 1, which the surrounding region keeps
    /// apart from the caller's numbers.
    /// </summary>
    private static void AddOptions(RenderTreeBuilder builder, int sequence, params string[] options)
    {
        builder.OpenRegion(sequence);
        foreach (var option in options)
        {
            builder.OpenElement(0, "option");
            builder.AddContent(1, option);
            builder.CloseElement();
        }
        builder.CloseRegion();
    }

    /// <summary>
    /// When type is null no type attribute is written, so the browser applies its default type.
    /// Popup footers pass "button"; grid and toolbar buttons pass null.
    /// </summary>
    private static void AddButton(RenderTreeBuilder builder, int sequence, string type, string cssClass, EventCallback<MouseEventArgs> onClick, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        if (type != null)
        {
            builder.AddAttribute(1, "type", type);
        }
        builder.AddAttribute(2, "class", cssClass);
        builder.AddAttribute(3, "onclick", onClick);
        builder.AddContent(4, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Places the CustomPaginator in its own row, bound to the given state. That state must be the
    /// same instance given to the grid it controls.
    /// </summary>
    private static void AddPaginatorRow(RenderTreeBuilder builder, int sequence, PaginationState state)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.AddAttribute(2, "id", "paginatorRow");
        builder.OpenComponent<CustomPaginator>(3);
        builder.AddComponentParameter(4, "PaginationState", state);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Writes each optional parameter only when it is supplied, so omitted ones fall back to
    /// PropertyColumn defaults. Each parameter keeps a fixed sequence slot, 2 to 5, whether or not
    /// the earlier ones were written.
    /// </summary>
    private static void AddPropertyColumn<TItem, TProp>(RenderTreeBuilder builder, int sequence, Expression<Func<TItem, TProp>> property,
        bool? sortable = null, string title = null, RenderFragment columnOptions = null, string cssClass = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<PropertyColumn<TItem, TProp>>(0);
        builder.AddComponentParameter(1, "Property", property);
        if (sortable.HasValue)
        {
            builder.AddComponentParameter(2, "Sortable", sortable.Value);
        }
        if (title != null)
        {
            builder.AddComponentParameter(3, "Title", title);
        }
        if (columnOptions != null)
        {
            builder.AddAttribute(4, "ColumnOptions", columnOptions);
        }
        if (cssClass != null)
        {
            builder.AddComponentParameter(5, "Class", cssClass);
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Adds a QuickGrid column whose cells are drawn by childContent, which receives each row's
    /// item. It is used here for the Wijzig and Kies action buttons.
    /// </summary>
    private static void AddTemplateColumn<TItem>(RenderTreeBuilder builder, int sequence, string title, RenderFragment<TItem> childContent)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<TemplateColumn<TItem>>(0);
        builder.AddComponentParameter(1, "Title", title);
        builder.AddAttribute(2, "ChildContent", childContent);
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
