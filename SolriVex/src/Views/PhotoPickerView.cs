/*
 * Shows a wrapping grid of photo tiles that ends with a tappable add tile, and keeps the matching
 * list of picked paths. Tapping the add tile asks the injected media picker for photos, and its
 * callback builds one tile per returned path, inserting each before the add tile and appending its
 * path to Files in the same order. Because the add tile always stays last, a photo tile's child
 * index in FlexBox equals its path's index in Files. The preview and remove handlers both rely on
 * that, and changes to the two bindable properties resize every tile already present, the add tile
 * included. TakePhoto is separate: it captures one photo into the cache directory and does not
 * touch the grid or the list.
 */
using CommunityToolkit.Maui.Markup;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Media;

namespace SolriVex.Views;

/// <summary>
/// A ContentView whose Content is FlexBox; all of its tiles are Frames built by the two factory
/// methods below.
/// </summary>
public class PhotoPickerView : ContentView
{
	/// <summary>
	/// Height in device units given to each tile, 80 by default; its change handler rewrites
	/// HeightRequest on all existing tiles.
	/// </summary>
	public static readonly BindableProperty ItemHeightProperty =
	BindableProperty.Create(nameof(ItemHeight), typeof(double), typeof(PhotoPickerView), 80.0, propertyChanged: ItemHeightPropertyChanged);

	/// <summary>
	/// Number of tiles per row, 3 by default; its change handler recomputes every tile's relative
	/// flex basis.
	/// </summary>
	public static readonly BindableProperty ColumnsProperty =
	BindableProperty.Create(nameof(Columns), typeof(int), typeof(PhotoPickerView), 3, propertyChanged: ColumnsPropertyChanged);

	/// <summary>
	/// A data URI that the constructor uses as the image source of the add tile.
	/// </summary>
	public static string icon_add_photo = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAALQAAAC0CAIAAACyr5FlAAAACXBIWXMAAAsTAAALEwEAmpwYAAAKTWlDQ1BQaG90b3Nob3AgSUNDIHByb2ZpbGUAAHjanVN3WJP3Fj7f92UPVkLY8LGXbIEAIiOsCMgQWaIQkgBhhBASQMWFiApWFBURnEhVxILVCkidiOKgKLhnQYqIWotVXDjuH9yntX167+3t+9f7vOec5/zOec8PgBESJpHmomoAOVKFPDrYH49PSMTJvYACFUjgBCAQ5svCZwXFAADwA3l4fnSwP/wBr28AAgBw1S4kEsfh/4O6UCZXACCRAOAiEucLAZBSAMguVMgUAMgYALBTs2QKAJQAAGx5fEIiAKoNAOz0ST4FANipk9wXANiiHKkIAI0BAJkoRyQCQLsAYFWBUiwCwMIAoKxAIi4EwK4BgFm2MkcCgL0FAHaOWJAPQGAAgJlCLMwAIDgCAEMeE80DIEwDoDDSv+CpX3CFuEgBAMDLlc2XS9IzFLiV0Bp38vDg4iHiwmyxQmEXKRBmCeQinJebIxNI5wNMzgwAABr50cH+OD+Q5+bk4eZm52zv9MWi/mvwbyI+IfHf/ryMAgQAEE7P79pf5eXWA3DHAbB1v2upWwDaVgBo3/ldM9sJoFoK0Hr5i3k4/EAenqFQyDwdHAoLC+0lYqG9MOOLPv8z4W/gi372/EAe/tt68ABxmkCZrcCjg/1xYW52rlKO58sEQjFu9+cj/seFf/2OKdHiNLFcLBWK8ViJuFAiTcd5uVKRRCHJleIS6X8y8R+W/QmTdw0ArIZPwE62B7XLbMB+7gECiw5Y0nYAQH7zLYwaC5EAEGc0Mnn3AACTv/mPQCsBAM2XpOMAALzoGFyolBdMxggAAESggSqwQQcMwRSswA6cwR28wBcCYQZEQAwkwDwQQgbkgBwKoRiWQRlUwDrYBLWwAxqgEZrhELTBMTgN5+ASXIHrcBcGYBiewhi8hgkEQcgIE2EhOogRYo7YIs4IF5mOBCJhSDSSgKQg6YgUUSLFyHKkAqlCapFdSCPyLXIUOY1cQPqQ28ggMor8irxHMZSBslED1AJ1QLmoHxqKxqBz0XQ0D12AlqJr0Rq0Hj2AtqKn0UvodXQAfYqOY4DRMQ5mjNlhXIyHRWCJWBomxxZj5Vg1Vo81Yx1YN3YVG8CeYe8IJAKLgBPsCF6EEMJsgpCQR1hMWEOoJewjtBK6CFcJg4Qxwicik6hPtCV6EvnEeGI6sZBYRqwm7iEeIZ4lXicOE1+TSCQOyZLkTgohJZAySQtJa0jbSC2kU6Q+0hBpnEwm65Btyd7kCLKArCCXkbeQD5BPkvvJw+S3FDrFiOJMCaIkUqSUEko1ZT/lBKWfMkKZoKpRzame1AiqiDqfWkltoHZQL1OHqRM0dZolzZsWQ8ukLaPV0JppZ2n3aC/pdLoJ3YMeRZfQl9Jr6Afp5+mD9HcMDYYNg8dIYigZaxl7GacYtxkvmUymBdOXmchUMNcyG5lnmA+Yb1VYKvYqfBWRyhKVOpVWlX6V56pUVXNVP9V5qgtUq1UPq15WfaZGVbNQ46kJ1Bar1akdVbupNq7OUndSj1DPUV+jvl/9gvpjDbKGhUaghkijVGO3xhmNIRbGMmXxWELWclYD6yxrmE1iW7L57Ex2Bfsbdi97TFNDc6pmrGaRZp3mcc0BDsax4PA52ZxKziHODc57LQMtPy2x1mqtZq1+rTfaetq+2mLtcu0W7eva73VwnUCdLJ31Om0693UJuja6UbqFutt1z+o+02PreekJ9cr1Dund0Uf1bfSj9Rfq79bv0R83MDQINpAZbDE4Y/DMkGPoa5hpuNHwhOGoEctoupHEaKPRSaMnuCbuh2fjNXgXPmasbxxirDTeZdxrPGFiaTLbpMSkxeS+Kc2Ua5pmutG003TMzMgs3KzYrMnsjjnVnGueYb7ZvNv8jYWlRZzFSos2i8eW2pZ8ywWWTZb3rJhWPlZ5VvVW16xJ1lzrLOtt1ldsUBtXmwybOpvLtqitm63Edptt3xTiFI8p0in1U27aMez87ArsmuwG7Tn2YfYl9m32zx3MHBId1jt0O3xydHXMdmxwvOuk4TTDqcSpw+lXZxtnoXOd8zUXpkuQyxKXdpcXU22niqdun3rLleUa7rrStdP1o5u7m9yt2W3U3cw9xX2r+00umxvJXcM970H08PdY4nHM452nm6fC85DnL152Xlle+70eT7OcJp7WMG3I28Rb4L3Le2A6Pj1l+s7pAz7GPgKfep+Hvqa+It89viN+1n6Zfgf8nvs7+sv9j/i/4XnyFvFOBWABwQHlAb2BGoGzA2sDHwSZBKUHNQWNBbsGLww+FUIMCQ1ZH3KTb8AX8hv5YzPcZyya0RXKCJ0VWhv6MMwmTB7WEY6GzwjfEH5vpvlM6cy2CIjgR2yIuB9pGZkX+X0UKSoyqi7qUbRTdHF09yzWrORZ+2e9jvGPqYy5O9tqtnJ2Z6xqbFJsY+ybuIC4qriBeIf4RfGXEnQTJAntieTE2MQ9ieNzAudsmjOc5JpUlnRjruXcorkX5unOy553PFk1WZB8OIWYEpeyP+WDIEJQLxhP5aduTR0T8oSbhU9FvqKNolGxt7hKPJLmnVaV9jjdO31D+miGT0Z1xjMJT1IreZEZkrkj801WRNberM/ZcdktOZSclJyjUg1plrQr1zC3KLdPZisrkw3keeZtyhuTh8r35CP5c/PbFWyFTNGjtFKuUA4WTC+oK3hbGFt4uEi9SFrUM99m/ur5IwuCFny9kLBQuLCz2Lh4WfHgIr9FuxYji1MXdy4xXVK6ZHhp8NJ9y2jLspb9UOJYUlXyannc8o5Sg9KlpUMrglc0lamUycturvRauWMVYZVkVe9ql9VbVn8qF5VfrHCsqK74sEa45uJXTl/VfPV5bdra3kq3yu3rSOuk626s91m/r0q9akHV0IbwDa0b8Y3lG19tSt50oXpq9Y7NtM3KzQM1YTXtW8y2rNvyoTaj9nqdf13LVv2tq7e+2Sba1r/dd3vzDoMdFTve75TsvLUreFdrvUV99W7S7oLdjxpiG7q/5n7duEd3T8Wej3ulewf2Re/ranRvbNyvv7+yCW1SNo0eSDpw5ZuAb9qb7Zp3tXBaKg7CQeXBJ9+mfHvjUOihzsPcw83fmX+39QjrSHkr0jq/dawto22gPaG97+iMo50dXh1Hvrf/fu8x42N1xzWPV56gnSg98fnkgpPjp2Snnp1OPz3Umdx590z8mWtdUV29Z0PPnj8XdO5Mt1/3yfPe549d8Lxw9CL3Ytslt0utPa49R35w/eFIr1tv62X3y+1XPK509E3rO9Hv03/6asDVc9f41y5dn3m978bsG7duJt0cuCW69fh29u0XdwruTNxdeo94r/y+2v3qB/oP6n+0/rFlwG3g+GDAYM/DWQ/vDgmHnv6U/9OH4dJHzEfVI0YjjY+dHx8bDRq98mTOk+GnsqcTz8p+Vv9563Or59/94vtLz1j82PAL+YvPv655qfNy76uprzrHI8cfvM55PfGm/K3O233vuO+638e9H5ko/ED+UPPR+mPHp9BP9z7nfP78L/eE8/sl0p8zAAAAIGNIUk0AAHolAACAgwAA+f8AAIDpAAB1MAAA6mAAADqYAAAXb5JfxUYAAAgsSURBVHja7N3pdqJYGIXhvv8bC2FyAFRAERGjICqDyGFM/6DarpUYo4AJ6n4vICwrTwE5fB7+eUXoi/7BPwECDgQcCDgQcCDgQMCBgAMBBwIOBBwIAQcCDgQcCDgQcCDgQMCBgAMBBwIOhIADAQcCDgQcCDgQcCDgQMCBgAMBB0LAgYADAQcCDgQcCDgQcCDgQMCBgAMBB0LAgYADPSgOmqb7/b6macvlcrPZbB+9zWZj27ZpmsPhkGVZ4DgdRVE8z08mk/V6HYZhmqZFUbw/QXmeE0I8zzNNUxRFmqaB46MMjuM0TfN9P8/z96csTdPVatUSH+3CIcvyfr9/krPFGR9vb2/dbhc4/q/T6ViW9Y7e38MwVFWVZVmKooDj9fX1VVGUMAwh43hx6fV6wPEnwzCe9lbjc67riqL48vICHK8URS0WC5g4tt/vJUkCjtfy5LlcLmECOIADOIADOIADOIADOIADOIADOIADOIADOIADOIDjDiqKIsuyJEniOCaEEELiOG5wOgk47hVHURRpmrqua5qmqqrD4XA4HE4mE8uyDodDI48PgeMucRRFsdlsFEXheZ5lWYZhaJpmGIZhGJZl+/2+ruv1R5aA4/5wZFlmmqYgCF9NAtM0zXGcLMvb7bbOKQQ47gxHOcDX6/W+HfBkWVaWZc/zgOMpcOR57rquIAgXfiiWZSeTCSEEOB4fByFE13WGYS4f3eN5frPZAMeD4yiKwvf9fr9/7VDnbDaL4xg4HhlHlmW2bXMcdy2OwWBQ7c4DOO4GByHENM0K3xXodruO4wAHcJyo0+kAx4PjiON4sVhUwNHr9ardkwLHbXFkWVY+8qi/no17jofCQQhxHGc+n5umudlsKq83HP9a8TyvwlfQptNpFEXA0SIcWZatVqt+v388ty+Xy5qPTKMo0jSNpunLfbAsa9t2tYMCx61w7Pd7URT//vnlt7SzLKuzQrrb7brd7oU4WJZVFOVwOGARrEU48jxfLpedTufDIXq9nu/7dU4eaZouFgue57/1QdO0IAiu6+LZSrtwEELK/Qs+HIKmaUVR6jxML4oiSZL5fH5+8wyGYSRJchynzokKOG6CIwiCXq938igcx83n82p3iH/js227nOf4fJRynmO326VpinmOduHI89y27TPbrvX7fcuyav7m0jT1fX+1Wum6rqqqLMuKokwmE8Mw1ut1I8NgwNE8jiiKptMpwzBfHYim6dFotNvt6v/+yl3egiBwXdfzvHKHuwbvqYGjYRy+7wuCcGYYh6IohmE0TWv5LkLA0TCOoijW6/Ul+/B1Oh3DMBr8jw4cbccRx7FhGBeuQwiCYNs2cDwLDs/zhsPhhThomh4Oh0EQtHNnS+BoEkdRFLZtn/zz8swi5ng8rvnYBTjuAEccx7PZ7NpD8zy/WCySJAGOh8VRFEUQBIqiXPvUtNyE33Gctt2cAkdjOPI8X6/XFQaAy5WP8jsmlVc+ymX144JHFEVYBGsRjjRNDcP4au3r26MzDDObzao9QS1l2LYtSRLLsp1OR9f1+osowNEYjv1+r6pq5c2gy8cu5czHtYdOkuTDeGn57odq30gAjoZxlNcUSZJq7hQuiuJ6vb7qL9skSSzL+jzkIQiC4zh1/kgGjmZwlNeUq/6IPRnDMKqqXj7ymWXZdruVJOnzj6p/8gCOZnAcDgdVVRt5ew3P87quX7jy4XmeqqonvyBZDvv4vg8cv4mjKIrdblf/mnKsHDj9dk4nDENd18/Mo5c3MZXnfYCjARxpmpqm2eB7jWiaFkVxt9uduWMob0K/nQdTVRUzpL+JI4qiz0OB9W8+ZFkOw/CkjzzPLcv6e4D5zEVqu90Cx6/h8DxPEITG32hE07Su61EUffBxvIpd+HNM06y29gocdXFkWXa7d+UxDDMej48rp+Vi12q1Oj9M9KHRaFTtthQ46uIghIzH49u9qJfjOEEQZFnWNG0ymQwGg263e9U6LMuylmVVWPAAjro4giC46v9x5VMIx3Esy1Y4EEVR0+m0wlQAcNTCUQ6a11/7uvVHkyTp/N8+wNE8jjiOp9Npq17+/tWVpcJtKXDUwuH7fnte+36ml5cXVVWvfU4LHLVwOI7Tfhnlpysf6V21Wgoc1XGUg+avd1I5L3LVMCJwVMfh+/5oNLoXHBRFybJ81YIHcFTH4TjOjda+bvQBBUG4aoMQ4KiOw7KsakOBv/UBO53OfD6//MoCHNVxnP8qfQtx8DxvGAZw/ASO3W53+R71bfiAx33JgOPmOAghs9nsjq4so9HIdd3L10mBo9Y6RxiGiqK03wdFUeWOMVjn+DkcRVFEUWTbtqZpw+FQamWyLM/nc8/zsHz+ozje/3sR3+FwCILAb19BEOz3e0JIhS/AAUddHA8ccAAHcAAHcAAHcAAHcAAHcAAHcAAHcAAHcAAHcDwLjtLH29sbTADH6ebzeTs3E/6VPM8TRRE4/pw5xuNxzdfkPExZllmWVeFllA975uh2u23eqf4nOxwOk8mkwjuOHxYHTdPj8bjyVjgPdto4vvcUOP5cWcop3K+21HkSGY7jjEajk/vQPS+O0ke3253NZq7rEkJqvib4jsrzPEmSMAwtyxoMBi2ZfWwXjjKGYURRNAxjs9kEQRA+evv93vM8y7IUReE4rj2/iDbiQMCBgAMBBwIOBBwIAQcCDgQcCDgQcCDgQMCBgAMBBwIOBBwIAQcCDgQcCDgQcCDgQMCBgAMBBwIOhIADAQcCDgQcCDgQcCDgQMCBgAMBB0LAgYADAQcCDgQcCDgQcKD7698BAPxVHeG7jiQlAAAAAElFTkSuQmCC";

	/// <summary>
	/// A data URI that MakeItem uses as the image source of the small remove badge on each photo
	/// tile.
	/// </summary>
	public static string icon_remove = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAADIAAAAyCAYAAAAeP4ixAAAACXBIWXMAAA7EAAAOxAGVKw4bAAAKTWlDQ1BQaG90b3Nob3AgSUNDIHByb2ZpbGUAAHjanVN3WJP3Fj7f92UPVkLY8LGXbIEAIiOsCMgQWaIQkgBhhBASQMWFiApWFBURnEhVxILVCkidiOKgKLhnQYqIWotVXDjuH9yntX167+3t+9f7vOec5/zOec8PgBESJpHmomoAOVKFPDrYH49PSMTJvYACFUjgBCAQ5svCZwXFAADwA3l4fnSwP/wBr28AAgBw1S4kEsfh/4O6UCZXACCRAOAiEucLAZBSAMguVMgUAMgYALBTs2QKAJQAAGx5fEIiAKoNAOz0ST4FANipk9wXANiiHKkIAI0BAJkoRyQCQLsAYFWBUiwCwMIAoKxAIi4EwK4BgFm2MkcCgL0FAHaOWJAPQGAAgJlCLMwAIDgCAEMeE80DIEwDoDDSv+CpX3CFuEgBAMDLlc2XS9IzFLiV0Bp38vDg4iHiwmyxQmEXKRBmCeQinJebIxNI5wNMzgwAABr50cH+OD+Q5+bk4eZm52zv9MWi/mvwbyI+IfHf/ryMAgQAEE7P79pf5eXWA3DHAbB1v2upWwDaVgBo3/ldM9sJoFoK0Hr5i3k4/EAenqFQyDwdHAoLC+0lYqG9MOOLPv8z4W/gi372/EAe/tt68ABxmkCZrcCjg/1xYW52rlKO58sEQjFu9+cj/seFf/2OKdHiNLFcLBWK8ViJuFAiTcd5uVKRRCHJleIS6X8y8R+W/QmTdw0ArIZPwE62B7XLbMB+7gECiw5Y0nYAQH7zLYwaC5EAEGc0Mnn3AACTv/mPQCsBAM2XpOMAALzoGFyolBdMxggAAESggSqwQQcMwRSswA6cwR28wBcCYQZEQAwkwDwQQgbkgBwKoRiWQRlUwDrYBLWwAxqgEZrhELTBMTgN5+ASXIHrcBcGYBiewhi8hgkEQcgIE2EhOogRYo7YIs4IF5mOBCJhSDSSgKQg6YgUUSLFyHKkAqlCapFdSCPyLXIUOY1cQPqQ28ggMor8irxHMZSBslED1AJ1QLmoHxqKxqBz0XQ0D12AlqJr0Rq0Hj2AtqKn0UvodXQAfYqOY4DRMQ5mjNlhXIyHRWCJWBomxxZj5Vg1Vo81Yx1YN3YVG8CeYe8IJAKLgBPsCF6EEMJsgpCQR1hMWEOoJewjtBK6CFcJg4Qxwicik6hPtCV6EvnEeGI6sZBYRqwm7iEeIZ4lXicOE1+TSCQOyZLkTgohJZAySQtJa0jbSC2kU6Q+0hBpnEwm65Btyd7kCLKArCCXkbeQD5BPkvvJw+S3FDrFiOJMCaIkUqSUEko1ZT/lBKWfMkKZoKpRzame1AiqiDqfWkltoHZQL1OHqRM0dZolzZsWQ8ukLaPV0JppZ2n3aC/pdLoJ3YMeRZfQl9Jr6Afp5+mD9HcMDYYNg8dIYigZaxl7GacYtxkvmUymBdOXmchUMNcyG5lnmA+Yb1VYKvYqfBWRyhKVOpVWlX6V56pUVXNVP9V5qgtUq1UPq15WfaZGVbNQ46kJ1Bar1akdVbupNq7OUndSj1DPUV+jvl/9gvpjDbKGhUaghkijVGO3xhmNIRbGMmXxWELWclYD6yxrmE1iW7L57Ex2Bfsbdi97TFNDc6pmrGaRZp3mcc0BDsax4PA52ZxKziHODc57LQMtPy2x1mqtZq1+rTfaetq+2mLtcu0W7eva73VwnUCdLJ31Om0693UJuja6UbqFutt1z+o+02PreekJ9cr1Dund0Uf1bfSj9Rfq79bv0R83MDQINpAZbDE4Y/DMkGPoa5hpuNHwhOGoEctoupHEaKPRSaMnuCbuh2fjNXgXPmasbxxirDTeZdxrPGFiaTLbpMSkxeS+Kc2Ua5pmutG003TMzMgs3KzYrMnsjjnVnGueYb7ZvNv8jYWlRZzFSos2i8eW2pZ8ywWWTZb3rJhWPlZ5VvVW16xJ1lzrLOtt1ldsUBtXmwybOpvLtqitm63Edptt3xTiFI8p0in1U27aMez87ArsmuwG7Tn2YfYl9m32zx3MHBId1jt0O3xydHXMdmxwvOuk4TTDqcSpw+lXZxtnoXOd8zUXpkuQyxKXdpcXU22niqdun3rLleUa7rrStdP1o5u7m9yt2W3U3cw9xX2r+00umxvJXcM970H08PdY4nHM452nm6fC85DnL152Xlle+70eT7OcJp7WMG3I28Rb4L3Le2A6Pj1l+s7pAz7GPgKfep+Hvqa+It89viN+1n6Zfgf8nvs7+sv9j/i/4XnyFvFOBWABwQHlAb2BGoGzA2sDHwSZBKUHNQWNBbsGLww+FUIMCQ1ZH3KTb8AX8hv5YzPcZyya0RXKCJ0VWhv6MMwmTB7WEY6GzwjfEH5vpvlM6cy2CIjgR2yIuB9pGZkX+X0UKSoyqi7qUbRTdHF09yzWrORZ+2e9jvGPqYy5O9tqtnJ2Z6xqbFJsY+ybuIC4qriBeIf4RfGXEnQTJAntieTE2MQ9ieNzAudsmjOc5JpUlnRjruXcorkX5unOy553PFk1WZB8OIWYEpeyP+WDIEJQLxhP5aduTR0T8oSbhU9FvqKNolGxt7hKPJLmnVaV9jjdO31D+miGT0Z1xjMJT1IreZEZkrkj801WRNberM/ZcdktOZSclJyjUg1plrQr1zC3KLdPZisrkw3keeZtyhuTh8r35CP5c/PbFWyFTNGjtFKuUA4WTC+oK3hbGFt4uEi9SFrUM99m/ur5IwuCFny9kLBQuLCz2Lh4WfHgIr9FuxYji1MXdy4xXVK6ZHhp8NJ9y2jLspb9UOJYUlXyannc8o5Sg9KlpUMrglc0lamUycturvRauWMVYZVkVe9ql9VbVn8qF5VfrHCsqK74sEa45uJXTl/VfPV5bdra3kq3yu3rSOuk626s91m/r0q9akHV0IbwDa0b8Y3lG19tSt50oXpq9Y7NtM3KzQM1YTXtW8y2rNvyoTaj9nqdf13LVv2tq7e+2Sba1r/dd3vzDoMdFTve75TsvLUreFdrvUV99W7S7oLdjxpiG7q/5n7duEd3T8Wej3ulewf2Re/ranRvbNyvv7+yCW1SNo0eSDpw5ZuAb9qb7Zp3tXBaKg7CQeXBJ9+mfHvjUOihzsPcw83fmX+39QjrSHkr0jq/dawto22gPaG97+iMo50dXh1Hvrf/fu8x42N1xzWPV56gnSg98fnkgpPjp2Snnp1OPz3Umdx590z8mWtdUV29Z0PPnj8XdO5Mt1/3yfPe549d8Lxw9CL3Ytslt0utPa49R35w/eFIr1tv62X3y+1XPK509E3rO9Hv03/6asDVc9f41y5dn3m978bsG7duJt0cuCW69fh29u0XdwruTNxdeo94r/y+2v3qB/oP6n+0/rFlwG3g+GDAYM/DWQ/vDgmHnv6U/9OH4dJHzEfVI0YjjY+dHx8bDRq98mTOk+GnsqcTz8p+Vv9563Or59/94vtLz1j82PAL+YvPv655qfNy76uprzrHI8cfvM55PfGm/K3O233vuO+638e9H5ko/ED+UPPR+mPHp9BP9z7nfP78L/eE8/sl0p8zAAAAIGNIUk0AAHolAACAgwAA+f8AAIDpAAB1MAAA6mAAADqYAAAXb5JfxUYAAA1FSURBVHjaxJrpcxvnfccxyItOOEHfuC84+Q86cWSbEnFjdwGC2MVNAowd2bIsy47tpjkat5Fk13EzqZRm0sk4kSwfTcZ2x20ync7kD6h8pT4y9RVZlsQT933yBLCgCHz6YkGKFCGJpKX2mfnM8yywv+f3/e6zWOzu8+gA3V5pqm19EwbbYFiqz3+l9vbb1H/9MuUfPUvpib+m/MBBFsejLEa+QfngNyk+8TjVZ56l9vKr1N58g5X5+lfaYGjBYGtNHWiuqAOArtFo6XerZU8GVq5cGWjC4NJ8cV/1178hd/AQFaeTBUVmORBkKRRmIRplceJeFqITLExEWIiOsxSNsDAWYSHkZ1GRqY64Kd57kMorr9Cs17+qgqGxujbQbC7rV5or+ttmpKmq+hYMLifmni0dP0FRdLPoD7AQGWchGmU+OsFCNEp9YoLaRJT6RJT5iQlqPRYiE9QnotQmJqhHtX3mx8eZ9/uoSCNUfniM+VQi0IDBhrp6e4y0YHBZbQ7kn3mWsuBgPhhkPjLBfCTCfCRKLRqlHukR1bZr0Wvakf7tWjSq9RH0U3W4yD/zFE21oVfBcEuNXAFD9c23yLudLPj9VCeizI9HqEcjVCe0+tYQpR6NMO/3U3S5qb91jhYMNpot/Uqzod+zkaaq6pswmP7pT5mXROrj4yyMh6hHxpjvsbl9K1kcH6MqOMmcOokKhoaq7s3IuonE40dZdLupRiLUIuPUxsaojY//n1CPRih7FDKP/RWrYFhpa1e1HRtpqqq+AYPZ+w9S87ipRqJUxsaojI//PzBGTZbJPXAYFQyLq+rgjo00YDD12BEqikJlfJzydZKUb5HY8vj4zQ+UIpN+5NusgqHR3P4/s81EB+5I/eQkdbeb6niAUihIKRTaQjkUoqQoVFxuyh6Ptr1XAn5Kox5qHpmKz3fjfV1O8qdO0e5zNdt2ia2ce4OS3UZ5LEgpHKAUClMKhymvEwqRFRzkjj1D5ff/QfG5X5IV7ZQDV/e9HuVrkWUyoQilf3+N8u9+S/LQIaqyRztY/eJDYTKChcq5N2jBYF8jTVXVr7TVgbRkpxocoxIKUQ0HqIS0pMVgUDNhMVN5+xybS7fToSAKlAN+yqEwlXB/SsEgxVCIYihE2e0m8+hRri3JvztG2ensjfz2PqrBEFlBYqWtDjTVtn6bERUMub//EVWPh2o4RDUY1upwmEo4SCkYJGuxUH3nD/Qr3U6HvOCiGvBrByEU6sVfRTsFg1TcTpIPP871yuyJY1SdLirh7X1UwyFqskLuqWNbRkUz0b6irydnJ7ImI8VAgHLQTzno0+pAgHIwQE50UH7rHW5Uup0OGUGi4vNejd9MIER1xEn80Ye4WZk7/kPKikw55KcS8vXwUwkFqASDFIwC9fRsoLmq3cps/DYyTz5JxSNTDgapBENaQC+o6pHJPP0MOyndbpeMIFIKKFSCWvw6VdcIyaNH2WlJuNxU/CGtn9CmvgIhyrKH/PeeYv02Rtdst/VL9dqX0xYbZX9YG4FAcINSIEhVclH+/X/uWEC32yFjc1BUfBv9VJwuEo8eYTel8Pi3KMteyoHQFk3lQJCyP0DGama5mt/XbK/qdSoYCi++QG7ETdkfpOQPbKPmHmXu1Kldieh2OiTtAiXFS1VyEX/0YXZbZvxB7ZLsD/XVVXS5SL/8G1p0BnVrYIhFxygpMsWAn4I/QMHv30LR5yMlSORmZ3dtJrV/mNjhw7s28enp01SdLgp+HwV/cJumgt9PUVFIhqOoYNAtVkt/kbRaKPoD5AMB8gE/uUCAQmB9W6Pg83LZIZCYnNqVoCutFl26u4o5/9Jp0iY7JX+wlz+4RcuGpoCftMXOcq3857ryuTfJCAJFn0Le5yPfqws+H3mfl4LPS97np+D1U5G9fG63kZqZ5HaVPz1/lozRRNHno+j19nT4yPv85H3erXh9FCSJyrn/Qlc4c5ai5KTgVa7Bu9HeMOf3U1R8XLY5SM1cvuUmPj17ljnLMEXFR9HnJe9TKHj9W7RcS9bjpP7Ci+hSx49Rdo1SkGWKspei7KEoy1soyDIF5Wpd9Hi4aLKSmr51I3P+pedJHzBTVmQKipeCrGi55OtTkGXyrhEyx46jSz34ICVP70tFpqgo16fXed7rJT/q5aLFTGZ2+gub+Pzl55kxWrSRULw319GjoCgUPKMkDx9Blwn5ySsyBdlDQfaQVzwb7RuiyGRlNxcsJhKTl/Y+EmfPEh8+QMHjITfqJi+PkvfsjlwggC7rGSXv8ZLz+sgrPnJeH0XZR67Xznq1ehuyl6wsUxiVuXjPXdTT6V2bmDz7ErHhuyh6en0qXnJeb/981yHvGSUne9BlFYWsPEpWVsjKsoYik+u1M/LV9hYUbf+iw0bs0IN7Go32/DypA1ZSHlf/HDsgJ3vIehV02XCQvCKTkxWyikKux+b2dmStdtiZeej+L/T76HY6xExWcm731bzyzfJvQpbJhsPoYkfvJzc6quHxkPO4yXnkXj3al4zsJuewkzj0wC25YnW7HeImK1n3CDmPh/zoKNnr5L6WrMtJ7PBD6PLHT5B1imQ8brKjI2RH3T3k3rZr02caOZuNmcMP3NL/kG6nw9ywRTMzOkLhmpz9yI26SYkiqRPH0WVefoGMzUrOPUKmL24y7hGy61jNTD1w/235V+92OsSGzWRdAjm3ayP39ci6R0ja7ZReeAld4b13lpMmc09of+cZj5u0x03GZmHq0O5uALt7MDO730jGKd3QxDqpYROVd9/p6FrLS/rE0DAp5whpt4v0SB/cLlJ2K7H779v1Uf745/9E7KNPd3+aDR0g7ZL66+mRGnEys9/EytKCXgfccem+MdKik8x1ArKSyIxb3rWJT86cYXrf3Zw3Gklf/HxXsWq9ztz+u25oJCM5mJmYYBUMuiYMZv/1VdJGKymXi5TLuYW0y0nCbCL76iu9U2VnJ8v5M79i6mt3knaKZJwSnw3tJxfb3fNM7Bv3kRaFbZo2dBmHSb3+b7TBoGutrQ00lpf1l/cPk3RJpPo4T5hNZF/5lx0L+OzFF/h86C4yTjcZp5vUiJuU08UnB4ZITO38diYWGSctiv1HxCkxaTSyvLj8pYaq6nUrzaa+CYPZp06QNJtJOZ3bSAsOPg2EdzQWH595nsk77yItOkk6XRt9JJ1OUqLEJ/fcTW7q5g9ntXyOyf3DpJ1S39GI28wkTjx99eUDoGutqvpaIbXv0n4TSVEkKUkbpCSJuEsibjHx/rcO07mhidNM3fl1Ei6JpFMivd6PUyDpFEhJI8QkO+fvOUDm8vXNqGqLj+w2UoK0RcsGosD0ASPVbM7SWn8d1Fpp6JdbzYErYJg7dZK4cZikKJAQBZLrSFodHx7i7cce6f9QdOY0k3f+JQlJICEJxDfHi2KP3neCnY+H7iE/M9XXxB+tJlJ2h5ZXErciCsyajMyePEnz2hd0gK7ZbutX1lqDsy6JmGAnIWpiNpMQBdJ3D/HuY4/Q6XZRu11Wu10+eu4XTH3t68RFJ7NOR9/YzcQkkaTDwcdD+5l7713adLlCl2wszv8IIkmrjZgobotLigJJm41LrhHUpqpf2TT5s206If/BH+enhoeIOxzMiQ7igoPYJuKiQMJo5MPhA/zp3nv5QLASHxoiLkrMSQ6SgkhM3BrTj4QkkpQEzu/bx/uhMB+Gwny4727SdruW59q8goM5SeCi8QCF999caHU7gzecVrgChvjp55gzmkhK4ob4qziIiw4Sgp2E1ULCYdeSileJ32RE4qKwIS4uOkjYrCRsNhKio08+gZgoEHfYmR0+QOy5X918WmGdNhguPfkDYsZh4j2hOxH3xeifIyYKJO0O5sxDXPr+d+jAHbuaelPBcOmJJ4ibzDc9TW4ncYedWbOJz779qDZbtdoe2NVkaKOt6lfBcPFvvk/MZGHOZmVOsDMr2Ik5brMBh4NZ0c6szcqs2cTFv/1ub2a3rd/z9PQaGGZO/zOTNgtTNhNzDjuzdtvtw2HTDprRxAWrndlf/oK13m9ipdncm5F1VsFQev8d9TNvgFmLmbjVwrRg24T9C6L1M+OwMW21MG02cyGgkH/vv5fXwNBQW/ql5srArVnC0WWgsXplYO5nP+aCIHHZYmLGambG3hNg3xszgk3rw2rmstXK5w6Jyz/7Odq8zdogoFtpNW66LmXXi2rWwLCUyjw8+eOfcFFyMmmzMWUZZsps1o6m1cq0zcqUTaunbTam7Vam7NpnUzZrbz8z02YLU2YTk3YLF5xupv7haZYy6dFVMCy3G4Pry55u2zKn5uqq/goYlhfnvzT7+u+YPHKUC5LIRdHKBbuRSaOZGaOVSZOFi5ZhpoxWpoxWpoctXLZYuWy1MO1w8Ino5NKRR0i//luW5mtfVsHQXF3Vr6/X2s26rT0vOgN0rXZbr4JhFQyN+sJXS+990Mm99hrJUyeZ/u4PmDnyIJP3HWTym/cxe/ghpr/3Heb+8STZV14l/+4f1OWFpT/TFp51B5uqJrrZW6fVbKj65i7WbP3vABKHNKRyc461AAAAAElFTkSuQmCC";

	/// <summary>
	/// Tiles created later read this value directly, while existing tiles are updated through
	/// ItemHeightPropertyChanged.
	/// </summary>
	public double ItemHeight
	{
		get => (double)GetValue(ItemHeightProperty);
		set => SetValue(ItemHeightProperty, value);
	}

	/// <summary>
	/// MakeAddItem and MakeItem divide by this value, so it is expected to be a positive count.
	/// </summary>
	public int Columns
	{
		get => (int)GetValue(ColumnsProperty);
		set => SetValue(ColumnsProperty, value);
	}

	/// <summary>
	/// Holds the photo tiles followed by the add tile as the last child, and is set as the view's
	/// Content in the constructor.
	/// </summary>
	public FlexLayout FlexBox { get; set; } = new FlexLayout();

	/// <summary>
	/// Parallel to the photo tiles in FlexBox: entry i is the path shown by child i. Both are added
	/// to in the pick callback and removed from in the remove handler, and nothing else should
	/// change one without the other.
	/// </summary>
	public List<string> Files { get; set; } = new List<string>();

	/// <summary>
	/// Resolved from the app's services when the view is constructed, before the constructor body
	/// runs, and used only by the add tile's tap handler.
	/// </summary>
	public IPickMedia PickMedia = App.GetService<IPickMedia>();

	/// <summary>
	/// The add tile is built here, so it takes the default Columns and ItemHeight. Values bound
	/// afterwards reach it through the property change handlers.
	/// </summary>
	public PhotoPickerView() : base()
	{
		HorizontalOptions = LayoutOptions.FillAndExpand;
		FlexBox.HorizontalOptions = LayoutOptions.FillAndExpand;
		FlexBox.Direction = FlexDirection.Row;
		// Row direction with wrapping lets each tile's relative basis decide how many fit on a
		// line before the next one starts.
		FlexBox.Wrap = FlexWrap.Wrap;
		FlexBox.FlowDirection= FlowDirection.LeftToRight;

		// Inserting the add tile at index 0 of an empty layout makes it the only child, and later
		// photo tiles are always inserted before it, so it stays last.
		var item = MakeAddItem(icon_add_photo);
		FlexBox.Insert( 0, item);
		Content = FlexBox;

	}
	/// <summary>
	/// Builds the add tile with the same frame styling as a photo tile. The path argument is
	/// assigned as the image source, and tapping the image opens the media picker.
	/// </summary>
	public Frame MakeAddItem(string path)
	{
		var item = new Frame();
		// Truncates the share to whole percent before converting it to a fraction: with 3 columns
		// 100/3 = 33.33 becomes 33, giving 0.33; with 4 columns it is 0.25; with 7 columns 14.28
		// becomes 14, giving 0.14.
		float size = (float)((int)(100.0 / Columns) / 100.0);
		// The second argument marks the basis as relative, so each tile claims that fraction of
		// the row width.
		item.Basis(size, true);
		item.HeightRequest = ItemHeight;
		item.Padding = 0;
		item.Margin = 3;
		item.CornerRadius = 8;
		// Clipping makes the rounded corners also cut off the image corners.
		item.IsClippedToBounds = true;
		item.BackgroundColor = Color.Parse("Transparent");
		item.BorderColor = Color.Parse("Transparent");
		// The inner AbsoluteLayout fills the frame, so children can be layered on top of each
		// other, such as an image and a badge.
		var absoluteLayout = new AbsoluteLayout();
		absoluteLayout.LayoutFlags(AbsoluteLayoutFlags.SizeProportional);
		absoluteLayout.LayoutBounds(0, 0, 1, 1);
		item.Content = absoluteLayout;

		var imageView = new Image();
		imageView.LayoutFlags(AbsoluteLayoutFlags.SizeProportional);
		imageView.LayoutBounds(0, 0, 1, 1);
		// A plain string assigned to Source is converted to an image source by MAUI, which here is
		// the data URI passed in.
		imageView.Source = path;
		imageView.Aspect = Aspect.AspectFill;
		absoluteLayout.Add(imageView);
		var addTap = new TapGestureRecognizer();
		// The picker reports its result through a callback instead of a return value, so tiles are
		// added whenever the callback runs.
		addTap.Tapped += async (sender, args) =>
		{
			PickMedia.PickPhotos(new PickPhotosResult(arg =>
			{
				Console.WriteLine("***********************");
				Console.WriteLine(arg);
				// Walks the picked paths from last to first, each inserted just before the add
				// tile. For a pick of a, b, c the row gains c, b, a, and Files gains c, b, a, so
				// the displayed order and the list order stay the same.
				for (int i = arg.Count-1; i >= 0; i--)
				{
					var image_item = MakeItem(arg[i]);
					// Count - 1 is the add tile's index, so the new tile goes directly in front of
					// it.
					FlexBox.Insert(FlexBox.Children.Count - 1, image_item);
					// Appending here keeps the Files index equal to the new tile's index in
					// FlexBox, because tiles only ever go in at the end of the photo run.
					Files.Add(arg[i]);
				}
            }));
        };
		imageView.GestureRecognizers.Add(addTap);
		
		return item;
	}

	/// <summary>
	/// Builds one photo tile: a full-size image with a remove badge in its top-right corner.
	/// Tapping the image opens a preview, and tapping the badge removes the tile and its path.
	/// </summary>
	public Frame MakeItem(string path)
	{
		var item = new Frame();
		float size = (float)((int)(100.0 / Columns) / 100.0);
		item.Basis(size, true);
		item.HeightRequest = ItemHeight;
		item.Padding = 0;
		item.Margin = 3;
		item.CornerRadius = 8;
		item.IsClippedToBounds = true;
		item.BackgroundColor = Color.Parse("Transparent");
		item.BorderColor = Color.Parse("Transparent");
		var absoluteLayout = new AbsoluteLayout();
		absoluteLayout.LayoutFlags(AbsoluteLayoutFlags.SizeProportional);
		absoluteLayout.LayoutBounds(0, 0, 1, 1);
		item.Content = absoluteLayout;
		var imageView = new Image();
		imageView.LayoutFlags(AbsoluteLayoutFlags.SizeProportional);
		imageView.LayoutBounds(0, 0, 1, 1);
		// The path has to be an absolute URI, because new Uri throws UriFormatException on a
		// relative or malformed string.
		imageView.Source = ImageSource.FromUri(new Uri(path));
		imageView.Aspect = Aspect.AspectFill;
		absoluteLayout.Add(imageView);

		var removeImageView = new Image();
		// Only the position is proportional, so the X value of 1 puts the badge's right edge at
		// the layout's right edge and Y 0 puts it at the top, while 20 by 20 is an absolute size
		// in device units.
		removeImageView.LayoutFlags(AbsoluteLayoutFlags.PositionProportional);
		removeImageView.LayoutBounds(1, 0, 20, 20);
		removeImageView.Source = icon_remove;
		removeImageView.Aspect = Aspect.AspectFill;
		removeImageView.IsVisible = true;
		absoluteLayout.Add(removeImageView);

		//create tap for preview on imageview
		var tap = new TapGestureRecognizer();
		// The index is looked up when the tap happens instead of when the tile is made, so it
		// stays right after earlier tiles have been removed.
		tap.Tapped += (sender, args) =>
		{

			// Passes the shared Files list and this tile's current position, which is also the
			// position of its path in Files.
			ImagePreviewer.PreviewImages(Navigation, Files , FlexBox.Children.IndexOf(item));
		
		};
		imageView.GestureRecognizers.Add(tap);

		//create tap for remove 
		var removeTap = new TapGestureRecognizer();
		// Removes the tile and the path at the same index, which keeps the two collections in
		// step. The index has to be read before the tile is removed from FlexBox.
		removeTap.Tapped += (sender, args) =>
		{
			var index = FlexBox.Children.IndexOf(item);
			FlexBox.Children.Remove(item);
			Files.RemoveAt(index);
		};
		removeImageView.GestureRecognizers.Add(removeTap);
		return item;
	}

	/// <summary>
	/// Static callback registered on ItemHeightProperty. It applies the new height to every child,
	/// including the add tile, and casts each child to Frame, which both factory methods return.
	/// </summary>
	static void ItemHeightPropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		var view = (PhotoPickerView)bindable;
		// Changing ItemHeight before the constructor has added the add tile has nothing to update
		// here, and that tile then reads the current value when it is built.
		foreach (Frame item in view.FlexBox.Children)
		{
			item.HeightRequest = (double)newValue;
		}
	}

	/// <summary>
	/// Static callback registered on ColumnsProperty. It recomputes the basis the same way as the
	/// factories and applies it to every existing tile, the add tile included.
	/// </summary>
	static void ColumnsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		var view = (PhotoPickerView)bindable;
		// For example, a new value of 5 gives 100/5 = 20, then 0.2, so five tiles share a row.
		double size =(int)(100.0 / (int)newValue)/100.0;
		foreach (Frame item in view.FlexBox.Children)
		{
			item.Basis((float)size, true);
		}
	}

    /// <summary>
    /// Captures a single photo with the platform camera and copies it into the app's cache
    /// directory under the file name the capture reports.
    /// </summary>
    public async void TakePhoto()
    {
        // On a device without capture support the method returns without doing anything.
        if (MediaPicker.Default.IsCaptureSupported)
        {
            // A null result skips the copy, so nothing is written when no photo comes back.
            FileResult photo = await MediaPicker.Default.CapturePhotoAsync();
            if (photo != null)
            {
                // save the file into local storage
                string localFilePath = Path.Combine(FileSystem.CacheDirectory, photo.FileName);

                using Stream sourceStream = await photo.OpenReadAsync();
                using FileStream localFileStream = File.OpenWrite(localFilePath);

                // Both streams are declared with using, so they are disposed when the inner block
                // ends, after this copy has finished.
                await sourceStream.CopyToAsync(localFileStream);
            }
        }
    }
}
